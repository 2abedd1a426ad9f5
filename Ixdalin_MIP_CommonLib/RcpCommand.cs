using System.Collections.Generic;

namespace Ixdalin_MIP_CommonLib
{
    /// <summary>
    /// Builds the RCP queries that the plug-ins post to a camera as a driver command. The reply
    /// names the command in rcp/command/hex: 0x0be5 carries mounting data, 0x0be6 lens data.
    /// </summary>
    public class RcpCommand
    {
        /// <summary>
        /// DriverCommandData.Command of an RCP read.
        /// </summary>
        public const string IxdalinGetCommand = "IxdalinRcpGet";

        private static readonly Dictionary<string, string> _commands = new Dictionary<string, string>
        {
            { "GET_CAMERA_TYPE", "0x0be4" },
            { "GET_CAMERA_ORIENT", "0x0be5" },
            { "GET_CAMERA_LENS", "0x0be6" }
        };

        private string _hex;
        private ushort _num;

        public RcpCommand GetRcpCommand(string name, ushort num)
        {
            return new RcpCommand { _hex = _commands[name], _num = num };
        }

        /// <summary>
        /// The query text, with the payload as its argument.
        /// </summary>
        public string getCmd(string payload)
        {
            return "<rcp><command><hex>" + _hex + "</hex><num>" + _num + "</num></command><payload>" + payload + "</payload></rcp>";
        }
    }
}
