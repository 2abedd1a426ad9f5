// Stand-in for the Direct3D 11 renderer behind DSDK_AIO's GPU mode (the maker's native renderer): instead of a
// swap chain on the stage window it draws the dewarped 32-bit image onto that window with GDI+.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Ixdalin_GPUDewarperAIO_dotNet
{
    internal class D3D11Renderer
    {
        private IntPtr _window;

        /// <summary>
        /// The folder the renderer loads its content from. The GDI+ stand-in has no shaders to load.
        /// </summary>
        public string ContentPath;

        public bool Create(IntPtr window)
        {
            _window = window;
            using (Graphics.FromHwnd(window))
            {
            }
            return true;
        }

        public Size GetStageSize()
        {
            using (Graphics g = Graphics.FromHwnd(_window))
            {
                RectangleF r = g.VisibleClipBounds;
                return new Size((int)r.Width, (int)r.Height);
            }
        }

        public bool Present(int[] pixels, int width, int height)
        {
            GCHandle pin = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                using (Bitmap image = new Bitmap(width, height, width * 4, PixelFormat.Format32bppArgb, pin.AddrOfPinnedObject()))
                using (Graphics g = Graphics.FromHwnd(_window))
                {
                    g.DrawImageUnscaled(image, 0, 0);
                }
            }
            finally
            {
                pin.Free();
            }
            return true;
        }

        public void Release()
        {
            _window = IntPtr.Zero;
        }
    }
}
