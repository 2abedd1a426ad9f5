using System;

namespace Ixdalin_MIP_CommonLib
{
    public static class IxdalinCommons
    {
        /// <summary>
        /// The one top node that all the plug-ins share (PluginDefinition.SharedNodeId).
        /// </summary>
        public static readonly Guid IxdalinTopNode = new Guid("{6F1D3C52-8B0A-4E27-9C1B-2D7A4E5F9031}");
    }
}
