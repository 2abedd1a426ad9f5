namespace Ixdalin_GPUDewarperAIO_dotNet
{
    /// <summary>
    /// How the camera hangs. INT_CEILING is a ceiling camera turned upwards (the view item's "Floor").
    /// </summary>
    public enum E_AIOD_CameraMounting
    {
        CEILING,
        WALL,
        INT_CEILING
    }

    /// <summary>
    /// FC and FD7 have a round image circle inside the frame; RPZ (180 degrees) a circle as wide as the frame.
    /// </summary>
    public enum E_AIOD_CameraModel
    {
        FC,
        FD7,
        RPZ
    }

    public enum E_AIOD_DewarpingMode
    {
        E_AIOD_DM_FISHEYE,
        E_AIOD_DM_QUAD,
        E_AIOD_DM_PANORAMA_CEIL,
        E_AIOD_DM_DOUBLE_PANORAMA_360,
        E_AIOD_DM_OVERVIEW,
        E_AIOD_DM_CORRIDOR
    }

    public enum E_AIOD_ColorFormat
    {
        RGB32
    }

    public enum E_AIOD_MouseEvent
    {
        LB_DOWN,
        LB_UP,
        RB_DOWN,
        RB_UP,
        MM_MOVE,
        MM_ZOUM
    }
}
