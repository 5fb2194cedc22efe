/*
 * Internal per-setting mode enums. Each starts at 0 for off, and their members run parallel to the
 * mode groups of CameraCommand.
 */
namespace SXController
{
    /// <summary>
    /// Values 0, 1 and 2 follow the same order as AutoFocusModeOff, AutoFocusModeContinuous and
    /// AutoFocusModeQuick.
    /// </summary>
    enum AutoFocusMode
    {
        OFF = 0,
        Continuous = 1,
        Quick = 2
    }

    enum BacklightMode
    {
        OFF = 0,
        Mode1 = 1,
        Mode2 = 2
    }

    enum HeatHazeMode
    {
        Off = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3
    }

    enum DefogMode
    {
        Off = 0,
        Mode1 = 1,
        Mode2 = 2,
        Mode3 = 3
    }

    enum NoiseReductionMode
    {
        Off = 0,
        Normal = 1,
        Strangth = 2
    }

    enum WideDynamicRangeMode
    {
        OFF = 0,
        Mode1 = 1,
        Mode2 = 2
    }

    enum ImageStabilizerMode
    {
        Off = 0,
        OIS = 1,
        EIS = 2,
        Auto = 3
    }

    enum OpticalFilterMode
    {
        Off = 0,
        ModeVisibleLightCut = 1,
        Mode4th_Filter = 2
    }

}
