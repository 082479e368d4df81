namespace FwUpdateDriverApi.Usb
{
    /// <summary>
    /// Exposes the firmware-update interface of the USB devices with the given product id.
    /// </summary>
    interface IExposeInterfaceMethod
    {
        void ExposeWinusbInterface(string pid);
    }
}
