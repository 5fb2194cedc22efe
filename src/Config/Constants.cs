/*
 * Enums for the config layer. KeyDownMapName names the key-map modes. CameraCommand lists the
 * camera actions, with a stop command placed after each of the pan/tilt, zoom and focus movement
 * groups.
 */
namespace SXController.Config {
    public enum KeyDownMapName {
        Default = 0,
        AutoFocus = 1,
        BackLight = 2,
        HeatHaze = 3,
        Defog = 4,
        NoiseReduction = 5,
        WideDynamicRange = 6,
        ImageStabilizer = 7,
        OpticalFilter = 8
    }

    /// <summary>
    /// Key maps store these members by name through ToString, so renaming one breaks matching
    /// against existing config files and the lookups in CreateKeyUpMap. Changing the numbers does
    /// not affect them.
    /// </summary>
    public enum CameraCommand {

        PanLeft = 0,
        PanRight = 1,
        TiltUp = 2,
        TiltDown = 3,
        PanLeftTiltUp = 4,
        PanRightTiltUp = 5,
        PanLeftTiltDown = 6,
        PanRightTiltDown = 7,
        StopPanTilt = 8,

        ZoomIn = 9,
        ZoomOut = 10,
        StopZoom = 11,

        FocusFar = 12,
        FocusNear = 13,
        StopFocus = 14,

        DigitalZoom = 15,

        AutoFocusModeOff = 16,
        AutoFocusModeContinuous = 17,
        AutoFocusModeQuick = 18,

        OnePushAutoFocus = 19,

        BacklightOff = 20,
        Backlight1 = 21,
        Backlight2 = 22,

        HeatHazeOff = 23,
        HeatHaze1 = 24,
        HeatHaze2 = 25,
        HeatHaze3 = 26,

        DefogOff = 27,
        Defog1 = 28,
        Defog2 = 29,
        Defog3 = 30,

        NoiseReductionOff = 31,
        NoiseReductionNormal = 32,
        NoiseReductionStrangth = 33,

        WideDynamicRangeOff = 34,
        WideDynamicRange1 = 35,
        WideDynamicRange2 = 36,

        ImageStabilizerOff = 37,
        ImageStabilizerOIS = 38,
        ImageStabilizerEIS = 39,
        ImageStabilizerAuto = 40,

        OpticalFilterOff = 41,
        OpticalFilterVisibleLightCut = 42,
        OpticalFilter4thFilter = 43
    }
}
