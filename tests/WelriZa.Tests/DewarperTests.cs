/*
 * Tests the DSDK_AIO dewarper, mostly in CPU mode and once in GPU mode, by feeding it a synthetic
 * colour-coded fisheye frame and sampling the dewarped output at fractional positions. Make
 * creates and initialises a dewarper and hands it one frame through Pinned. Dewarp renders into a
 * pinned buffer, 200 by 200 by default, and At reads one pixel of it by fractions of width and
 * height. Drag and wheel events move the view, and Ptz reads the resulting configuration as floats
 * after its first 8 bytes, so tests can check angles and zoom. Each test owns its dewarpers in
 * using blocks, so no state passes between tests.
 */
using System;
using System.Runtime.InteropServices;
using Ixdalin_GPUDewarperAIO_dotNet;
using Xunit;
using M = Ixdalin_GPUDewarperAIO_dotNet.E_AIOD_CameraMounting;
using D = Ixdalin_GPUDewarperAIO_dotNet.E_AIOD_DewarpingMode;

namespace WelriZa.Tests
{
    /// <summary>
    /// DSDK_AIO in CPU mode on a synthetic fisheye frame: within 18 degrees of the optical axis magenta, farther
    /// out red, green, blue, yellow towards the image's top, right, bottom, left; white outside the circle.
    /// A ceiling camera's image has north at the top and east to the right (to the left when it looks up).
    /// </summary>
    public class DewarperTests
    {
        /// <summary>
        /// Pixel colours as 0xAARRGGBB with full alpha: C magenta, T red, R green, B blue, L
        /// yellow, W white, K black. The letters name where each colour lies in the frame (centre,
        /// top, right, bottom, left), W lies outside the circle, and K only ever appears as an
        /// expected output.
        /// </summary>
        private const uint C = 0xFFFF00FF, T = 0xFFFF0000, R = 0xFF00FF00, B = 0xFF0000FF, L = 0xFFFFFF00, W = 0xFFFFFFFF, K = 0xFF000000;

        /// <summary>
        /// Creates a CPU-mode dewarper with a null window handle and adds one RGB32 frame whose
        /// stride is four bytes per pixel. The circle radius is half the shorter side unless
        /// wideCircle asks for half the width: for a 200 by 100 frame that is 100 instead of 50, so
        /// the circle runs past the top and bottom edges.
        /// </summary>
        private static DSDK_AIO Make(M mounting, D mode, E_AIOD_CameraModel model = E_AIOD_CameraModel.FC, int fw = 200, int fh = 200, bool wideCircle = false)
        {
            var d = new DSDK_AIO(false);
            Assert.True(d.Init(IntPtr.Zero, mode, model, mounting));
            Pinned(Frame(fw, fh, wideCircle ? fw / 2.0 : Math.Min(fw, fh) / 2.0), p => d.AddFrame(p, (uint)fw, (uint)fh, (uint)fw * 4, E_AIOD_ColorFormat.RGB32));
            return d;
        }

        /// <summary>
        /// Builds the frame row by row, measuring each pixel centre from the frame centre with y
        /// growing downwards. Pixel (150, 100) in a 200 by 200 frame has x 50.5, y 0.5 and r 50.5.
        /// That is above the magenta limit of 20 and below 100, and |x| &gt; |y| with x &gt; 0, so
        /// the pixel is R.
        /// </summary>
        private static uint[] Frame(int fw, int fh, double radius)
        {
            var frame = new uint[fw * fh];
            for (int v = 0; v < fh; v++)
            {
                for (int u = 0; u < fw; u++)
                {
                    double x = u + 0.5 - fw / 2.0, y = v + 0.5 - fh / 2.0, r = Math.Sqrt(x * x + y * y);
                    frame[v * fw + u] = r > radius ? W : r < radius / 5 ? C : Math.Abs(x) > Math.Abs(y) ? (x > 0 ? R : L) : (y > 0 ? B : T);
                }
            }
            return frame;
        }

        /// <summary>
        /// Pins the array so the garbage collector cannot move it while the raw address is in use.
        /// The handle is freed in finally, so it is released even when the action or an assertion
        /// inside it throws.
        /// </summary>
        private static void Pinned(uint[] data, Action<IntPtr> use)
        {
            GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                use(h.AddrOfPinnedObject());
            }
            finally
            {
                h.Free();
            }
        }

        /// <summary>
        /// Renders the current view into a new w by h buffer with a stride of w * 4 bytes, and
        /// fails the test if Dewarp reports false.
        /// </summary>
        private static uint[] Dewarp(DSDK_AIO d, int w = 200, int h = 200)
        {
            var image = new uint[w * h];
            bool ok = false;
            Pinned(image, p => ok = d.Dewarp(p, (uint)w, (uint)h, (uint)w * 4));
            Assert.True(ok);
            return image;
        }

        /// <summary>
        /// Maps fractions to a pixel by truncation: At(image, 0.95, 0.5) reads row 100, column 190,
        /// index 20190. Both fractions must stay below 1 for the index to remain inside the array.
        /// </summary>
        private static uint At(uint[] image, double fx, double fy, int w = 200, int h = 200)
        {
            return image[(int)(fy * h) * w + (int)(fx * w)];
        }

        /// <summary>
        /// Reads the configuration into a 5120-byte buffer and reinterprets everything after the
        /// first 8 bytes as 1278 floats, so index 0 here is byte 8 of the raw buffer.
        /// </summary>
        private static float[] Ptz(DSDK_AIO d)
        {
            var buffer = new byte[5120];
            d.GetPTZConfig(buffer);
            var ptz = new float[(buffer.Length - 8) / 4];
            Buffer.BlockCopy(buffer, 8, ptz, 0, ptz.Length * 4);
            return ptz;
        }

        /// <summary>
        /// Sends a left-button drag in output pixels, with one intermediate move at the integer
        /// midpoint: a drag from 100 to 160 passes through 130.
        /// </summary>
        private static void Drag(DSDK_AIO d, int x0, int y0, int x1, int y1)
        {
            d.MouseEvent(E_AIOD_MouseEvent.LB_DOWN, x0, y0, 0);
            d.MouseEvent(E_AIOD_MouseEvent.MM_MOVE, (x0 + x1) / 2, (y0 + y1) / 2, 0);
            d.MouseEvent(E_AIOD_MouseEvent.MM_MOVE, x1, y1, 0);
            d.MouseEvent(E_AIOD_MouseEvent.LB_UP, x1, y1, 0);
        }

        /// <summary>
        /// Each case pairs a flat list of x, y fractions with one expected colour per point, so
        /// points holds twice as many entries as colours. The INT_CEILING rows expect R and L
        /// swapped against the matching CEILING rows, which is the east-west flip noted on the
        /// class.
        /// </summary>
        [Theory]
        [InlineData(M.CEILING, D.E_AIOD_DM_FISHEYE, new[] { 0.5, 0.5, 0.95, 0.5, 0.05, 0.5 }, new[] { T, R, L })]
        [InlineData(M.INT_CEILING, D.E_AIOD_DM_FISHEYE, new[] { 0.5, 0.5, 0.95, 0.5, 0.05, 0.5 }, new[] { T, L, R })]
        [InlineData(M.CEILING, D.E_AIOD_DM_QUAD, new[] { 0.25, 0.25, 0.75, 0.25, 0.25, 0.75, 0.75, 0.75 }, new[] { T, R, B, L })]
        [InlineData(M.CEILING, D.E_AIOD_DM_PANORAMA_CEIL, new[] { 0.5, 0.5, 0.75, 0.5, 0.25, 0.5, 0.01, 0.5, 0.5, 0.99 }, new[] { T, R, L, B, C })]
        [InlineData(M.CEILING, D.E_AIOD_DM_DOUBLE_PANORAMA_360, new[] { 0.5, 0.25, 0.75, 0.25, 0.5, 0.75, 0.75, 0.75 }, new[] { T, R, B, L })]
        [InlineData(M.CEILING, D.E_AIOD_DM_OVERVIEW, new[] { 0.5, 0.5, 0.5, 0.1, 0.9, 0.5, 0.01, 0.01 }, new[] { C, T, R, W })]
        [InlineData(M.CEILING, D.E_AIOD_DM_CORRIDOR, new[] { 0.25, 0.5, 0.75, 0.5 }, new[] { T, B })]
        [InlineData(M.INT_CEILING, D.E_AIOD_DM_QUAD, new[] { 0.25, 0.25, 0.75, 0.25, 0.25, 0.75, 0.75, 0.75 }, new[] { T, L, B, R })]
        [InlineData(M.INT_CEILING, D.E_AIOD_DM_PANORAMA_CEIL, new[] { 0.5, 0.5, 0.75, 0.5, 0.5, 0.01 }, new[] { T, L, C })]
        [InlineData(M.WALL, D.E_AIOD_DM_FISHEYE, new[] { 0.5, 0.5, 0.5, 0.15, 0.85, 0.5, 0.15, 0.5, 0.5, 0.85 }, new[] { C, T, R, L, B })]
        [InlineData(M.WALL, D.E_AIOD_DM_CORRIDOR, new[] { 0.25, 0.5, 0.75, 0.5 }, new[] { C, K })]
        public void EachModeAndMountingShowsTheExpectedDirections(M mounting, D mode, double[] points, uint[] colours)
        {
            using (DSDK_AIO d = Make(mounting, mode, E_AIOD_CameraModel.FD7))
            {
                uint[] image = Dewarp(d);
                for (int i = 0; i < colours.Length; i++)
                {
                    // Compares strings that carry both the colour in hex and the sample point, so
                    // a failure names the point that went wrong.
                    Assert.Equal(colours[i].ToString("X8") + " at " + points[2 * i] + "," + points[2 * i + 1], At(image, points[2 * i], points[2 * i + 1]).ToString("X8") + " at " + points[2 * i] + "," + points[2 * i + 1]);
                }
                // Destroy must leave the dewarper uninitialised before the using block disposes
                // it.
                d.Destroy();
                Assert.False(d.IsInit());
            }
        }

        [Fact]
        public void TheModelSetsTheImageCircle()
        {
            // A frame whose circle is as wide as the frame; 27 degrees right of the axis is in the centre disc
            // for a model whose circle is the frame's height.
            using (DSDK_AIO rpz = Make(M.WALL, D.E_AIOD_DM_FISHEYE, E_AIOD_CameraModel.RPZ, 200, 100, true))
            using (DSDK_AIO fc = Make(M.WALL, D.E_AIOD_DM_FISHEYE, E_AIOD_CameraModel.FC, 200, 100, true))
            {
                // Both dewarpers get the same wide-circle frame and are sampled at column 150, row
                // 50 of a 200 by 100 output. Only the model differs, so the different colours come
                // from the model.
                Assert.Equal(R, At(Dewarp(rpz, 200, 100), 0.75, 0.5, 200, 100));
                Assert.Equal(C, At(Dewarp(fc, 200, 100), 0.75, 0.5, 200, 100));
            }
        }

        [Fact]
        public void GpuModeDrawsTheSameViewIntoTheStageWindow()
        {
            // GPU mode draws into a real window. The panel fills a shown form, so its handle
            // exists and its client area is 200 by 200, the same size as the CPU reference made by
            // Make.
            using (var form = new System.Windows.Forms.Form { ClientSize = new System.Drawing.Size(200, 200) })
            using (var stage = new System.Windows.Forms.Panel { Dock = System.Windows.Forms.DockStyle.Fill, Parent = form })
            using (var d = new DSDK_AIO(true))
            using (DSDK_AIO cpu = Make(M.CEILING, D.E_AIOD_DM_QUAD))
            {
                form.Show();
                Assert.True(d.Init(stage.Handle, D.E_AIOD_DM_QUAD, E_AIOD_CameraModel.FC, M.CEILING));
                // Before any frame has been added, the GPU Dewarp has nothing to draw and returns
                // false.
                Assert.False(d.Dewarp());
                Pinned(Frame(200, 200, 100), p => d.AddFrame(p, 200, 200, 800, E_AIOD_ColorFormat.RGB32));
                Assert.True(d.Dewarp());
                uint w = 0, h = 0, s = 0, size = 0;
                // The result is the image size in bytes: 200 by 200 pixels at 4 bytes each gives
                // 160000.
                Assert.Equal(160000u, d.GetImageDimension(ref w, ref h, ref s));
                var image = new uint[w * h];
                Pinned(image, p => d.GetImageData(p, ref w, ref h, ref s, ref size));
                // The copied GPU image must equal, pixel for pixel, the CPU render of the same
                // frame, mode, model and mounting.
                Assert.Equal(Dewarp(cpu), image);
            }
        }

        [Fact]
        public void NothingIsDrawnBeforeAFrameAndCpuModeHasNoImageToCopy()
        {
            using (var d = new DSDK_AIO(false))
            {
                Assert.True(d.Init(IntPtr.Zero, D.E_AIOD_DM_FISHEYE, E_AIOD_CameraModel.FC, M.CEILING));
                var image = new uint[16];
                bool ok = true;
                // Without a frame, the CPU Dewarp reports false even when given a valid 4 by 4
                // buffer.
                Pinned(image, p => ok = d.Dewarp(p, 4, 4, 16));
                Assert.False(ok);
                uint w = 0, h = 0, s = 0;
                // In CPU mode there is no stored image to copy, so the reported size is 0.
                Assert.Equal(0u, d.GetImageDimension(ref w, ref h, ref s));
            }
        }

        [Fact]
        public void DragMovesTheSceneWithThePointerAndStopsAtTheTiltBounds()
        {
            using (DSDK_AIO d = Make(M.WALL, D.E_AIOD_DM_FISHEYE))
            {
                Dewarp(d);
                // A 60-pixel drag to the right moves the scene with the pointer. The centre disc,
                // first at column 100, ends at column 160 (fraction 0.8), and the left sector
                // fills the middle.
                Drag(d, 100, 100, 160, 100);
                uint[] image = Dewarp(d);
                Assert.Equal(C, At(image, 0.8, 0.5));
                Assert.Equal(L, At(image, 0.5, 0.5));
                // The first float becomes 360 - 60 * 360 / (π * 200) ≈ 360 - 34.38 = 325.62. Each
                // pixel turns the view about 0.573 degrees, and the value wraps below zero to just
                // under 360.
                Assert.Equal(360 - 60 * 360 / (Math.PI * 200), Ptz(d)[0], 0.01);
                // Dragging back restores the centre, and a 40-pixel drag down brings the top
                // sector to the middle.
                Drag(d, 160, 100, 100, 100);
                Assert.Equal(C, At(Dewarp(d), 0.5, 0.5));
                Drag(d, 100, 100, 100, 140);
                Assert.Equal(T, At(Dewarp(d), 0.5, 0.5));
                // Two 90-pixel drags down would pass the bound, so the second float stops at 90;
                // the two 190-pixel drags up stop it at -90.
                Drag(d, 100, 100, 100, 190);
                Drag(d, 100, 100, 100, 190);
                Assert.Equal(90f, Ptz(d)[1]);
                Drag(d, 100, 190, 100, 0);
                Drag(d, 100, 190, 100, 0);
                Assert.Equal(-90f, Ptz(d)[1]);
            }
            using (DSDK_AIO d = Make(M.CEILING, D.E_AIOD_DM_PANORAMA_CEIL))
            {
                Dewarp(d);
                float[] before = Ptz(d);
                // In the ceiling panorama, a drag 50 pixels right and 80 up sets float 24 to 270
                // while float 25 keeps its value, so only the horizontal part of the drag reaches
                // that pair.
                Drag(d, 100, 100, 150, 20);
                float[] after = Ptz(d);
                Assert.Equal(270, after[2 * 12], 0.01);
                Assert.Equal(before[2 * 12 + 1], after[2 * 12 + 1]);
                Assert.Equal(L, At(Dewarp(d), 0.5, 0.5));
            }
        }

        [Fact]
        public void WheelZoomsTheViewUnderThePointerWithinBounds()
        {
            using (DSDK_AIO d = Make(M.CEILING, D.E_AIOD_DM_QUAD))
            {
                Dewarp(d);
                // One wheel step at (150, 50), in the top-right quarter of the quad image, raises
                // float 17 (12 + 3 + 2) to 1.25. Float 14 (12 + 2) stays at 1, so only the view
                // under the pointer zooms.
                d.MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, 150, 50, 1);
                float[] ptz = Ptz(d);
                Assert.Equal(1.25f, ptz[12 + 3 + 2]);
                Assert.Equal(1f, ptz[12 + 2]);
                // Twenty more steps stop at 8 and forty steps back stop at 1, the bounds of that
                // zoom value.
                d.MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, 150, 50, 20);
                Assert.Equal(8f, Ptz(d)[12 + 3 + 2]);
                d.MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, 150, 50, -40);
                Assert.Equal(1f, Ptz(d)[12 + 3 + 2]);
            }
        }

        [Fact]
        public void PtzConfigRoundTripsAndAnEmptyBufferChangesNothing()
        {
            var saved = new byte[5120];
            uint[] shown;
            using (DSDK_AIO d = Make(M.CEILING, D.E_AIOD_DM_QUAD))
            {
                Dewarp(d);
                Drag(d, 50, 50, 80, 70);
                d.MouseEvent(E_AIOD_MouseEvent.MM_ZOUM, 150, 150, 2);
                shown = Dewarp(d);
                d.GetPTZConfig(saved);
                // The raw configuration begins with the ASCII bytes AIOD.
                Assert.Equal("AIOD", System.Text.Encoding.ASCII.GetString(saved, 0, 4));
                // A zeroed buffer of the same size is set, and reading back must still give the
                // saved bytes.
                d.SetPTZConfig(new byte[5120]);
                var again = new byte[5120];
                d.GetPTZConfig(again);
                Assert.Equal(saved, again);
            }
            using (DSDK_AIO d = Make(M.CEILING, D.E_AIOD_DM_FISHEYE))
            {
                // A fisheye-mode dewarper given the saved quad configuration reads back the same
                // bytes and renders exactly the image shown earlier. The configuration therefore
                // carries the layout as well as the view.
                d.SetPTZConfig(saved);
                var restored = new byte[5120];
                d.GetPTZConfig(restored);
                Assert.Equal(saved, restored);
                Assert.Equal(shown, Dewarp(d));
            }
        }
    }
}
