// Stand-in for the Direct3D 11 renderer behind DSDK_AIO's GPU mode (the maker's native renderer): instead of a
// swap chain on the stage window it draws the dewarped 32-bit image onto that window with GDI+, and again whenever
// the window repaints, as a swap chain keeps its last frame.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ixdalin_GPUDewarperAIO_dotNet
{
    internal class D3D11Renderer
    {
        private IntPtr _window;
        private Control _stage;
        private Bitmap _last;

        /// <summary>
        /// The folder the renderer loads its content from. The GDI+ stand-in has no shaders to load.
        /// </summary>
        public string ContentPath;

        public bool Create(IntPtr window)
        {
            _window = window;
            _stage = Control.FromHandle(window);
            if (_stage != null)
            {
                _stage.Paint += OnPaint;
            }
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
                    lock (this)
                    {
                        _last?.Dispose();
                        _last = new Bitmap(image);
                    }
                }
            }
            finally
            {
                pin.Free();
            }
            return true;
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            lock (this)
            {
                if (_last != null)
                {
                    e.Graphics.DrawImageUnscaled(_last, 0, 0);
                }
            }
        }

        public void Release()
        {
            if (_stage != null)
            {
                _stage.Paint -= OnPaint;
            }
            _window = IntPtr.Zero;
        }
    }
}
