using System;
using System.Net;
using System.Net.Sockets;
using CameraStandIn;
using Xunit;

namespace SXController.Tests
{
    /// <summary>
    /// Runs CgiCmd, as MainWindow calls it, against the camera stand-in on a free loopback port.
    /// </summary>
    public class CgiCmdTests : IDisposable
    {
        private const string UserName = "administrator";
        private const string Password = "admin12345";
        private readonly string _port = FreePort();
        private readonly Camera _camera;
        private readonly CgiCmd _cgi = new CgiCmd();

        public CgiCmdTests()
        {
            _camera = new Camera(int.Parse(_port), UserName, Password);
            _camera.Start();
        }

        public void Dispose()
        {
            _camera.Stop();
        }

        private static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        private void Login()
        {
            _cgi.Login("127.0.0.1", _port, UserName, Password, "127.0.0.1");
        }

        [Fact]
        public void LoginKeepsTheFirstCameraUntilLogoutAndAWrongPasswordThrows()
        {
            Login();
            Assert.Equal("1", _camera.Values["ZoomSpeedEx"]);
            _cgi.SetBacklight(BacklightMode.Mode1);
            Assert.Equal("1", _cgi.GetBacklight());

            _cgi.Login("127.0.0.1", FreePort(), UserName, "wrong", "");
            Assert.Equal(_port, _cgi.Port);
            Assert.Equal("1", _cgi.GetBacklight());

            _cgi.Logout();
            Assert.Throws<WebException>(() => _cgi.Login("127.0.0.1", _port, UserName, "wrong", ""));
        }

        [Fact]
        public void GettersGiveBackTheProgramsSpelling()
        {
            Login();
            _cgi.SetAutoFocusMode(AutoFocusMode.Quick);
            Assert.Equal("Quick", _cgi.GetAutoFocusMode());
            _cgi.SetBacklight(BacklightMode.Mode2);
            Assert.Equal("2", _cgi.GetBacklight());
            _cgi.SetHeatHaze(HeatHazeMode.Off);
            Assert.Equal("OFF", _cgi.GetHeatHaze());
            _cgi.SetHeatHaze(HeatHazeMode.Mode3);
            Assert.Equal("3", _cgi.GetHeatHaze());
            _cgi.SetDefog(DefogMode.Off);
            Assert.Equal("OFF", _cgi.GetDefog());
            _cgi.SetWideDynamicRange(WideDynamicRangeMode.Mode2);
            Assert.Equal("2", _cgi.GetWideDynamicRange());
            _cgi.SetNoiseReduction(NoiseReductionMode.Off);
            Assert.Equal("1", _cgi.GetNoiseReduction());
            _cgi.SetNoiseReduction(NoiseReductionMode.Normal);
            Assert.Equal("2", _cgi.GetNoiseReduction());
            _cgi.SetNoiseReduction(NoiseReductionMode.Strangth);
            Assert.Equal("3", _cgi.GetNoiseReduction());
            _cgi.SetImageStabilizer(ImageStabilizerMode.EIS);
            Assert.Equal("EIS", _cgi.GetImageStabilizer());
            _cgi.SetImageStabilizer(ImageStabilizerMode.Off);
            Assert.Equal("OFF", _cgi.GetImageStabilizer());
            _cgi.SetOpticalFilter(OpticalFilterMode.ModeVisibleLightCut);
            Assert.Equal("VLC", _cgi.GetOpticalFilter());
            _cgi.SetOpticalFilter(OpticalFilterMode.Off);
            Assert.Equal("OFF", _cgi.GetOpticalFilter());
        }

        [Fact]
        public void MotionCommandsReachTheCameraWithTheirValues()
        {
            Login();
            foreach (var (move, direction) in new (Action, string)[] {
                (_cgi.PanLeft, "L"), (_cgi.PanRight, "R"), (_cgi.TiltUp, "U"), (_cgi.TiltDown, "D"),
                (_cgi.PanLeftTiltUp, "UL"), (_cgi.PanRightTiltUp, "UR"), (_cgi.PanLeftTiltDown, "DL"), (_cgi.PanRightTiltDown, "DR") })
            {
                move();
                Assert.Equal(direction, _camera.Values["PanTiltContinuous"]);
            }
            _cgi.StopPanTilt();
            Assert.True(_camera.Values.ContainsKey("PanTiltStop"));

            foreach (var (command, name, code) in new (Action, string, string)[] {
                (_cgi.ZoomIn, "ZoomControl", "10100"), (_cgi.ZoomOut, "ZoomControl", "10200"), (_cgi.StopZoom, "ZoomControl", "10000"),
                (_cgi.FocusNear, "Focus", "10100"), (_cgi.FocusFar, "Focus", "10200"), (_cgi.StopFocus, "Focus", "10000") })
            {
                command();
                Assert.Equal(code, _camera.Values[name]);
            }
            _cgi.OnePushAutoFocus();
            Assert.True(_camera.Values.ContainsKey("AFModeOnePush"));

            _cgi.SetPanTiltSpeed(25);
            Assert.Equal(25, _cgi.GetPanTiltSpeed());
        }

        [Fact]
        public void NoValueGivesEmptyOrMinusOneAndNothingThrows()
        {
            Login();
            Assert.Equal("", _cgi.GetDefog());
            Assert.Equal(-1, _cgi.GetPanTiltSpeed());

            var offline = new CgiCmd();
            Assert.ThrowsAny<Exception>(() => offline.Login("127.0.0.1", FreePort(), UserName, Password, ""));
            offline.SetDefog(DefogMode.Mode1);
            offline.ZoomIn();
            Assert.Equal("", offline.GetAutoFocusMode());
            Assert.Equal("", offline.GetBacklight());
            Assert.Equal("", offline.GetHeatHaze());
            Assert.Equal("", offline.GetDefog());
            Assert.Equal("", offline.GetNoiseReduction());
            Assert.Equal("", offline.GetWideDynamicRange());
            Assert.Equal("", offline.GetImageStabilizer());
            Assert.Equal("", offline.GetOpticalFilter());
            Assert.Equal(-1, offline.GetPanTiltSpeed());
        }
    }
}
