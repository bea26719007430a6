/*
 * One network adapter as NetworkAdapter reports it: its description and its physical address.
 */
namespace OPHelper
{
    internal class NetworkAdapterInformation
    {
        /// <summary>
        /// The adapter's description, the text GetLocalMac filters for virtual adapters.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Lower case with dashes, as "6c-0b-84-bb-27-3f".
        /// </summary>
        public string MacAddress { get; set; }
    }
}
