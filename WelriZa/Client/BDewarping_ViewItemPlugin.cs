/*
 * Registers the WelriZa view item type under the id from BDewarping_Definition, the same id both
 * toolbar plugins target, with its icon and name. GenerateViewItemManager returns a new
 * BDewarping_ViewItemManager on every call.
 */
using System;
using System.Drawing;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace WelriZa.Client
{
    public class BDewarping_ViewItemPlugin : ViewItemPlugin
    {
        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override Guid Id
        {
            get { return  BDewarping_Definition.WelriZaViewItemPlugin; }
        }

        public override Image Icon
        {
            get
            {
                return BDewarping_Definition.TreeNodeImage;
            }
        }

        public override string Name
        {
            get { return "WelriZa"; }
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            // A separate manager per call, so view items share no manager state here.
            return new BDewarping_ViewItemManager();

        }
    }
}
