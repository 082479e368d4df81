using System;
using System.Collections.Generic;
using ThunderboltUwdProxy;

namespace FwUpdateDriverApi
{
    /// <summary>
    /// Drom API
    /// </summary>
    public interface IDrom
    {
        /// DROM sections dictionary. Supported sections are the enum content of DromSectionName
        /// The key is the DROM section name and the value is the raw data from the DROM Binary
        /// Map the data to the relevant data according to the DROM specifications
        Dictionary<DromSectionName, byte[]> Sections { get; }

        /// Indicates whether the connectivity chip is Thunderbolt 3 compatible and not Thunderbolt 4
        bool Tbt3Compatible { get; }
    };

    /// <summary>
    /// Retimer route: the USB4 router and the retimer's index in the downstream chain
    /// </summary>
    public class RetimerRoute
    {
    }

    /// <summary>
    /// On board retimer API
    /// </summary>
    public interface IOnBoardRetimer
    {
        /// Retimer route indicates the USB4 router and retimer index in the downstream chain
        RetimerRoute Route { get; }

        /// Retimer vendor name
        string VendorName { get; }

        /// Retimer model name
        string ModelName { get; }

        /// Retimer vendor id
        ushort VendorId { get; }

        /// Retimer model id
        ushort ModelId { get; }

        /// Retimer NVM Version
        NvmVersion NvmVersion { get; }

        /// Read NVM method. Fetch section of the NVM data from the connectivity chip
        /// @param[in] offset NVM read byte offset
        /// @param[in] length NVM number of bytes to read 
        /// @return Returned NVM bytes
        byte[] ReadNvm(uint offset, uint length);

        /// Read DROM method. Fetch section of the DROM data from the connectivity chip
        /// @param[in] offset DROM img view point byte offset
        /// @param[in] length Read number of bytes 
        /// @return Returned DROM bytes
        byte[] ReadDrom(uint offset, uint length);

        /// Update retimer firmware method
        /// @param[in] bufferSize Buffer size in bytes
        /// @param[in] buffer NVM Image data bytes
        void UpdateFirmware(uint bufferSize, byte[] buffer);

        /// Connectivity chip DROM API
        IDrom Drom { get; }
    };
}
