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

    /// <summary>
    /// Base of the driver's controller interfaces
    /// </summary>
    public interface IDriverBase
    {
    }

    /// <summary>
    /// Controller parameters
    /// </summary>
    public class ControllerParams
    {
    }
}
