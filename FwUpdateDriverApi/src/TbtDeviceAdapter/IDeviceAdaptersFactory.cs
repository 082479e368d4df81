using System.Collections.Generic;

namespace TbtDeviceAdapter
{
    /// <summary>
    /// Makes the adapters of devices; given by the library's caller.
    /// </summary>
    interface IDeviceAdaptersFactory
    {
        /// <summary>
        /// The adapters of the present devices that match the filter ("" for all).
        /// </summary>
        List<IDeviceAdapter> GetDeviceAdapters(string filter);

        IDeviceAdapter CreateAdapter(string symbolicLink, string name, string location);
    }
}
