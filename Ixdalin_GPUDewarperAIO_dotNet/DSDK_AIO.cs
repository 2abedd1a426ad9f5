using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Ixdalin_GPUDewarperAIO_dotNet
{
    /// <summary>
    /// The dewarper the view item drives. The lens is an equidistant fisheye: the distance from the image
    /// circle's centre is proportional to the angle off the optical axis, 90 degrees at the rim. CPU mode goes
    /// through module1.cs's C_AIOD_CPU and draws into the caller's buffer; GPU mode draws into the stage window
    /// through the renderer.
    /// </summary>
    public unsafe class DSDK_AIO : IDisposable
    {
        // GetPTZConfig layout: "AIOD", int mode, then pan, tilt (degrees) and zoom as floats for 4 views of each of the 6 modes.
        private const int Magic = 0x444F4941;
        private const int ConfigSize = 8 + 6 * 4 * 3 * 4;
        private const float MinZoom = 1f, MaxZoom = 8f;
        private const int Black = unchecked((int)0xFF000000);

        private readonly bool _useGPU;
        private readonly D3D11Renderer _renderer;
        private MireLix.C_AIOD_CPU* _cpu;
        private bool _init;
        private E_AIOD_DewarpingMode _mode;
        private E_AIOD_CameraModel _model;
        private E_AIOD_CameraMounting _mounting;
        private readonly float[] _ptz = new float[6 * 4 * 3];
        private int[] _frame, _map, _shown;
        private int _frameW, _frameH, _outW, _outH, _stageW, _stageH, _dragX, _dragY;
        private Pane? _drag;

        /// <summary>
        /// A part of the stage showing one view: a perspective view (Span 0), a strip of Span degrees whose
        /// centre looks at the view's pan plus Offset, or the whole fisheye image (Span -1).
        /// </summary>
        private struct Pane
        {
            public int View, X, Y, W, H;
            public float Offset, Span;

            public Pane(int view, int x, int y, int w, int h, float offset, float span)
            {
                View = view; X = x; Y = y; W = w; H = h; Offset = offset; Span = span;
            }
        }

        public DSDK_AIO(bool useGPU)
        {
            _useGPU = useGPU;
            if (useGPU)
            {
                _renderer = new D3D11Renderer();
            }
            else
            {
                // Zeroed; module1.cs reads its dewarper and configuration slots at bytes 32 to 47.
                _cpu = (MireLix.C_AIOD_CPU*)Marshal.AllocHGlobal(64);
                Marshal.Copy(new byte[64], 0, (IntPtr)_cpu, 64);
            }
        }

        public bool UseGPU()
        {
            return _useGPU;
        }

        public bool IsInit()
        {
            return _init;
        }

        public bool Init(IntPtr stageHandle, E_AIOD_DewarpingMode mode, E_AIOD_CameraModel model, E_AIOD_CameraMounting mounting)
        {
            _mode = mode;
            _model = model;
            _mounting = mounting;
            for (int i = 0; i < _ptz.Length; i += 3)
            {
                int m = i / 12, v = i / 3 % 4;
                _ptz[i] = m == (int)E_AIOD_DewarpingMode.E_AIOD_DM_QUAD ? v * 90 : m == (int)E_AIOD_DewarpingMode.E_AIOD_DM_CORRIDOR ? v * 180 : 0;
                _ptz[i + 1] = (MinTilt() + MaxTilt()) / 2;
                _ptz[i + 2] = MinZoom;
            }
            _map = null;
            _init = _useGPU ? _renderer.Create(stageHandle) : Module1.CpuDewarperCreate(_cpu, (HWND__*)stageHandle);
            if (_init && _useGPU)
            {
                StageChange();
            }
            return _init;
        }

        public void SetContentPath(string folder)
        {
            if (_useGPU)
            {
                _renderer.ContentPath = folder;
                return;
            }
            IntPtr path = Marshal.StringToHGlobalAnsi(folder);
            Module1.CpuDewarperSetPathToMediaFiles(_cpu, (sbyte*)path);
            Marshal.FreeHGlobal(path);
        }

        /// <summary>
        /// Keeps a copy of the frame; the caller frees its buffer right after.
        /// </summary>
        public void AddFrame(IntPtr scan0, uint width, uint height, uint stride, E_AIOD_ColorFormat format)
        {
            int[] frame = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(scan0 + y * (int)stride, frame, y * (int)width, (int)width);
            }
            if (width != _frameW || height != _frameH)
            {
                _frameW = (int)width;
                _frameH = (int)height;
                _map = null;
            }
            _frame = frame;
        }

        /// <summary>
        /// CPU: draws the current view of the last frame into the caller's 32-bit buffer.
        /// </summary>
        public bool Dewarp(IntPtr buffer, uint width, uint height, uint stride)
        {
            int[] image = Render((int)width, (int)height);
            if (image == null)
            {
                return false;
            }
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(image, y * (int)width, buffer + y * (int)stride, (int)width);
            }
            return true;
        }

        /// <summary>
        /// GPU: draws the current view of the last frame into the stage window.
        /// </summary>
        public bool Dewarp()
        {
            int[] image = Render(_stageW, _stageH);
            return image != null && image.Length > 0 && _renderer.Present(image, _stageW, _stageH);
        }

        public void StageChange()
        {
            if (_useGPU)
            {
                Size size = _renderer.GetStageSize();
                _stageW = size.Width;
                _stageH = size.Height;
            }
        }

        public void SetDewarpingMode(E_AIOD_DewarpingMode mode)
        {
            _mode = mode;
            _map = null;
        }

        /// <summary>
        /// Stage pixels. A drag turns the view under the pointer so that the scene follows the pointer; a strip
        /// only turns. MM_ZOUM zooms the view under the pointer in for positive notches, out for negative ones.
        /// </summary>
        public void MouseEvent(E_AIOD_MouseEvent e, int x, int y, int delta)
        {
            switch (e)
            {
                case E_AIOD_MouseEvent.LB_DOWN:
                case E_AIOD_MouseEvent.RB_DOWN:
                    _drag = PaneAt(x, y);
                    _dragX = x;
                    _dragY = y;
                    break;
                case E_AIOD_MouseEvent.LB_UP:
                case E_AIOD_MouseEvent.RB_UP:
                    _drag = null;
                    break;
                case E_AIOD_MouseEvent.MM_MOVE:
                    if (_drag != null && _drag.Value.Span >= 0)
                    {
                        Pane p = _drag.Value;
                        int i = Index(p.View);
                        double deg = p.Span > 0 ? p.Span / p.W : 360 / (Math.PI * _ptz[i + 2] * p.W);
                        _ptz[i] = (float)(((_ptz[i] - (x - _dragX) * deg) % 360 + 360) % 360);
                        if (p.Span == 0)
                        {
                            _ptz[i + 1] = Math.Max(MinTilt(), Math.Min(MaxTilt(), (float)(_ptz[i + 1] + (y - _dragY) * deg)));
                        }
                        _dragX = x;
                        _dragY = y;
                    }
                    break;
                case E_AIOD_MouseEvent.MM_ZOUM:
                    Pane? at = PaneAt(x, y);
                    if (at != null && at.Value.Span >= 0)
                    {
                        int i = Index(at.Value.View) + 2;
                        _ptz[i] = Math.Max(MinZoom, Math.Min(MaxZoom, _ptz[i] * (float)Math.Pow(1.25, delta)));
                    }
                    break;
            }
            _map = null;
        }

        public void GetPTZConfig(byte[] buffer)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(Magic), 0, buffer, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes((int)_mode), 0, buffer, 4, 4);
            Buffer.BlockCopy(_ptz, 0, buffer, 8, _ptz.Length * 4);
        }

        /// <summary>
        /// Brings back the view GetPTZConfig wrote; a buffer without one leaves the view as it is.
        /// </summary>
        public void SetPTZConfig(byte[] buffer)
        {
            if (buffer.Length < ConfigSize || BitConverter.ToInt32(buffer, 0) != Magic)
            {
                return;
            }
            _mode = (E_AIOD_DewarpingMode)BitConverter.ToInt32(buffer, 4);
            Buffer.BlockCopy(buffer, 8, _ptz, 0, _ptz.Length * 4);
            _map = null;
        }

        /// <summary>
        /// The size in bytes of the image GetImageData copies: GPU the image last drawn, CPU the C_AIOD_CPU's answer.
        /// </summary>
        public uint GetImageDimension(ref uint width, ref uint height, ref uint stride)
        {
            if (!_useGPU)
            {
                fixed (uint* w = &width, h = &height, s = &stride)
                {
                    return Module1.CpuDewarperGetInputImageResolution(_cpu, w, h, s);
                }
            }
            if (_shown == null)
            {
                return 0;
            }
            width = (uint)_outW;
            height = (uint)_outH;
            stride = width * 4;
            return stride * height;
        }

        public void GetImageData(IntPtr data, ref uint width, ref uint height, ref uint stride, ref uint size)
        {
            size = GetImageDimension(ref width, ref height, ref stride);
            int[] image = _useGPU ? _shown : _frame;
            if (size > 0 && image != null)
            {
                Marshal.Copy(image, 0, data, Math.Min(image.Length, (int)size / 4));
            }
        }

        public void Destroy()
        {
            if (_useGPU)
            {
                _renderer.Release();
            }
            else
            {
                Module1.CpuDewarperRelease(_cpu);
            }
            _init = false;
            _frame = _map = _shown = null;
        }

        public void Dispose()
        {
            if (_init)
            {
                Destroy();
            }
            if (_cpu != null)
            {
                Marshal.FreeHGlobal((IntPtr)_cpu);
                _cpu = null;
            }
        }

        private float MinTilt()
        {
            return _mounting == E_AIOD_CameraMounting.INT_CEILING ? 0 : -90;
        }

        private float MaxTilt()
        {
            return _mounting == E_AIOD_CameraMounting.CEILING ? 0 : 90;
        }

        private int Index(int view)
        {
            return ((int)_mode * 4 + view) * 3;
        }

        private Pane[] Panes(int w, int h)
        {
            int hw = w / 2, hh = h / 2;
            switch (_mode)
            {
                case E_AIOD_DewarpingMode.E_AIOD_DM_QUAD:
                    return new[] { new Pane(0, 0, 0, hw, hh, 0, 0), new Pane(1, hw, 0, w - hw, hh, 0, 0), new Pane(2, 0, hh, hw, h - hh, 0, 0), new Pane(3, hw, hh, w - hw, h - hh, 0, 0) };
                case E_AIOD_DewarpingMode.E_AIOD_DM_PANORAMA_CEIL:
                    return new[] { new Pane(0, 0, 0, w, h, 0, 360) };
                case E_AIOD_DewarpingMode.E_AIOD_DM_DOUBLE_PANORAMA_360:
                    return new[] { new Pane(0, 0, 0, w, hh, 0, 180), new Pane(0, 0, hh, w, h - hh, 180, 180) };
                case E_AIOD_DewarpingMode.E_AIOD_DM_OVERVIEW:
                    return new[] { new Pane(0, 0, 0, w, h, 0, -1) };
                case E_AIOD_DewarpingMode.E_AIOD_DM_CORRIDOR:
                    return new[] { new Pane(0, 0, 0, hw, h, 0, 0), new Pane(1, hw, 0, w - hw, h, 0, 0) };
                default:
                    return new[] { new Pane(0, 0, 0, w, h, 0, 0) };
            }
        }

        private Pane? PaneAt(int x, int y)
        {
            foreach (Pane p in Panes(_outW, _outH))
            {
                if (x >= p.X && y >= p.Y && x < p.X + p.W && y < p.Y + p.H)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// The current view of the last frame, w x h, 32-bit; null while no frame has come.
        /// </summary>
        private int[] Render(int w, int h)
        {
            int[] frame = _frame, map = _map;
            if (frame == null)
            {
                return null;
            }
            if (map == null || w != _outW || h != _outH)
            {
                _outW = w;
                _outH = h;
                _map = map = BuildMap(w, h);
            }
            int[] image = new int[w * h];
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = map[i] < 0 ? Black : frame[map[i]] | Black;
            }
            return _shown = image;
        }

        /// <summary>
        /// For each output pixel the index of the frame pixel it shows, or -1 for black.
        /// </summary>
        private int[] BuildMap(int w, int h)
        {
            int[] map = new int[w * h];
            foreach (Pane p in Panes(w, h))
            {
                int i = Index(p.View);
                double pan = _ptz[i], tilt = _ptz[i + 1], zoom = _ptz[i + 2], f = zoom * p.W / 2;
                double s = Math.Min((double)w / _frameW, (double)h / _frameH), ox = (w - _frameW * s) / 2, oy = (h - _frameH * s) / 2;
                Direction(pan, tilt, out double fx, out double fy, out double fz);
                Direction(pan, tilt + 90, out double ux, out double uy, out double uz);
                Direction(pan + 90, 0, out double rx, out double ry, out double rz);
                Parallel.For(0, p.H, y =>
                {
                    for (int x = 0; x < p.W; x++)
                    {
                        int o = (p.Y + y) * w + p.X + x;
                        if (p.Span < 0)
                        {
                            int u = (int)Math.Floor((x + 0.5 - ox) / s), v = (int)Math.Floor((y + 0.5 - oy) / s);
                            map[o] = u < 0 || v < 0 || u >= _frameW || v >= _frameH ? -1 : v * _frameW + u;
                        }
                        else if (p.Span > 0)
                        {
                            Direction(pan + p.Offset + ((x + 0.5) / p.W - 0.5) * p.Span, tilt + (0.5 - (y + 0.5) / p.H) * 90 / zoom, out double dx, out double dy, out double dz);
                            map[o] = Sample(dx, dy, dz);
                        }
                        else
                        {
                            double a = x + 0.5 - p.W / 2.0, b = p.H / 2.0 - y - 0.5;
                            map[o] = Sample(a * rx + b * ux + f * fx, a * ry + b * uy + f * fy, a * rz + b * uz + f * fz);
                        }
                    }
                });
            }
            return map;
        }

        /// <summary>
        /// The unit direction (east, north, up) of a pan (clockwise from north) and a tilt (up from the horizon), in degrees.
        /// </summary>
        private static void Direction(double pan, double tilt, out double x, out double y, out double z)
        {
            double p = pan * Math.PI / 180, t = tilt * Math.PI / 180;
            x = Math.Cos(t) * Math.Sin(p);
            y = Math.Cos(t) * Math.Cos(p);
            z = Math.Sin(t);
        }

        /// <summary>
        /// The frame pixel (index, or -1 outside the image) that a direction (east, north, up) shows.
        /// </summary>
        private int Sample(double x, double y, double z)
        {
            // Lens axes: right, down (in the image), forward. CEILING looks down and INT_CEILING up, both with
            // the top of the image to the north; WALL looks north with the top of the image up.
            double lx = x, ly = -y, lz = -z;
            if (_mounting == E_AIOD_CameraMounting.WALL)
            {
                ly = -z;
                lz = y;
            }
            else if (_mounting == E_AIOD_CameraMounting.INT_CEILING)
            {
                lx = -x;
                lz = z;
            }
            double n = Math.Sqrt(lx * lx + ly * ly), theta = Math.Atan2(n, lz);
            double radius = _model == E_AIOD_CameraModel.RPZ ? _frameW / 2.0 : Math.Min(_frameW, _frameH) / 2.0;
            if (theta > Math.PI / 2)
            {
                return -1;
            }
            double r = n > 0 ? theta / (Math.PI / 2) * radius / n : 0;
            int u = (int)Math.Floor(_frameW / 2.0 + lx * r), v = (int)Math.Floor(_frameH / 2.0 + ly * r);
            return u < 0 || v < 0 || u >= _frameW || v >= _frameH ? -1 : v * _frameW + u;
        }
    }
}
