/*
 * One row of the lens speed table: a lens ID and the speeds at its min and max focal length.
 */
namespace USBHIDControl
{
    public struct JUSTItem
    {
        public int ID;
        public int SpeedAtMinZoom;
        public int SpeedAtMaxZoom;
    }
}
