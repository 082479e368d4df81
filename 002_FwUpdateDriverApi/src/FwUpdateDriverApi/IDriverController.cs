namespace FwUpdateDriverApi
{
    /// <summary>
    /// Thunderbolt/USB controller interface
    /// </summary>
    public interface IDriverController : IDriverBase
    {
        /// <returns> Controller parameters </returns>
        ControllerParams getParams();
    }
}
