/*
 * The Modbus CRC16: start 0xFFFF, reflected polynomial 0xA001.
 */
namespace OPHelper
{
    internal class Crc16
    {
        /// <summary>
        /// The CRC of data as two bytes, low byte first, as they follow a Modbus frame.
        /// </summary>
        public static byte[] DataCrc(byte[] data)
        {
            int crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) == 1 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
