/*
 * Drives the camera's xaccma.cgi interface over HTTP. Each operation fills a URL template and
 * passes it through RequestCommand to the shared HttpRequestUtility, which carries the credentials
 * and endpoint stored by Login. Login must run first to set the address and port. Later commands
 * do not check IsLogin, and a failed command is logged rather than thrown. Getters read the first
 * argument value from the XML reply and remap a few camera spellings to the strings the rest of
 * the program expects.
 */
using System.Linq;
using System.Xml.Linq;

using SXController.Utility;

namespace SXController
{
    internal class CgiCmd
    {
        /// <summary>
        /// Holds the user name, password and endpoint set by Login; every request goes through this
        /// one instance.
        /// </summary>
        private HttpRequestUtility HttpReqUtil { get; set; }
        /// <summary>
        /// Set to true only by a Login that gets HTTP 200, and cleared by Logout; nothing else
        /// reads it.
        /// </summary>
        private bool IsLogin { get; set; }
        public string IpAddress { get; private set; }
        public string Port { get; private set; }

        private string SX800Url { get { return IpAddress + ":" + Port; } }
        /// <summary>
        /// %22 is the URL-encoded double quote, so cmd and arg values reach the camera quoted. The
        /// {0} templates are filled by string.Format.
        /// </summary>
        private string UrlLoginStatus { get { return SX800Url + @"/xaccma.cgi?userCmd=%22LoginStatus%22"; } }
        private string UrlPanTiltContinuous { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetPanTiltContinuous%22&arg=%22{0}%22"; } }
        private string UrlPanTiltStop { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetPanTiltStop%22"; } }
        private string UrlFocus { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetFocus%22&arg=%22{0}%22"; } }
        private string UrlSetAFSetting { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetAFSetting%22&arg=%22{0}%22"; } }
        private string UrlGetAFSetting { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetAFSetting%22"; } }
        private string UrlAF { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetAFModeOnePush%22"; } }
        private string UrlSetBacklight { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetBLC%22&arg=%22{0}%22"; } }
        private string UrlGetBacklight { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetBLC%22"; } }
        private string UrlSetHeatHaze { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetDeHeathaze%22&arg=%22{0}%22"; } }
        private string UrlGetHeatHaze { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetDeHeathaze%22"; } }
        private string UrlSetDefog { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetDefog%22&arg=%22{0}%22"; } }
        private string UrlGetDefog { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetDefog%22"; } }
        private string UrlSetNoiseReduction { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetNoiseReduction%22&arg=%22{0}%22"; } }
        private string UrlGetNoiseReduction { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetNoiseReduction%22"; } }
        private string UrlSetWideDynamicRange { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetWDR%22&arg=%22{0}%22"; } }
        private string UrlGetWideDynamicRange { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetWDR%22"; } }
        private string UrlGetISSetting { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetVibrationIsolation%22"; } }
        private string UrlSetISSetting { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetVibrationIsolation%22&arg=%22{0}%22"; } }
        private string UrlSetZoom { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetZoomControl%22&arg=%22{0}%22"; } }
        private string UrlSetDigitalZoom { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetDigitalZoomOnOff%22&arg=%22{0}%22"; } }
        private string UrlGetDigitalZoom { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetDigitalZoomOnOff%22"; } }
        private string UrlSetOpticalFilter { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetFilterMode%22&arg=%22{0}%22"; } }
        private string UrlGetOpticalFilter { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetFilterMode%22"; } }
        private string UrlSetPanTiltSpeed { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetPanTiltSpeed%22&arg=%22{0}%22"; } }
        private string UrlGetPanTiltSpeed { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetPanTiltSpeed%22"; } }
        private string UrlGetAbsoluteZoomPosition { get { return SX800Url + @"/xaccma.cgi?cmd=%22GetAbsoluteZoomPosition%22"; } }
        private string UrlSetZoomSpeedEx { get { return SX800Url + @"/xaccma.cgi?cmd=%22SetZoomSpeedEx%22&arg=%22{0}%22"; } }


        public CgiCmd()
        {
            HttpReqUtil = new HttpRequestUtility();
            IsLogin = false;
        }

        public void Login(string ipAddress, string port, string userName, string password, string endPoint)
        {
            // A second Login while logged in keeps the earlier address, port and credentials, even
            // if new ones are passed, until Logout clears the flag.
            if(IsLogin) {return;}

            IpAddress = @"http://" + ipAddress;
            Port = port;
            HttpReqUtil.UserName = userName;
            HttpReqUtil.Password = password;
            HttpReqUtil.IPEndPoint = endPoint;
            // Login is checked by sending a zoom speed command with argument 1, and only HTTP 200
            // sets IsLogin. An error status such as 401 throws from GetStatusCode for the caller
            // to report; any other status is only logged.
            var status = HttpReqUtil.GetStatusCode(string.Format(UrlSetZoomSpeedEx, 1), "GET");
            if (status == System.Net.HttpStatusCode.OK)
            {
                IsLogin = true;
                return;
            }
            LogUtil.Instance.Warn("login error : " + status.ToString());
        }

        public string LoginStatus()
        {
            var res = RequestCommand(UrlLoginStatus);
            return GetResponseValue(res);
        }

        /// <summary>
        /// Only clears the flag. No request is sent, and the address and credentials stay in
        /// HttpReqUtil.
        /// </summary>
        public string Logout()
        {
            IsLogin = false;
            return string.Empty;
        }

        // Pan/Tilt
        public void PanRight()
        {
            // Starts continuous movement in the given direction; it continues until StopPanTilt
            // sends the stop command.
            RequestCommand(string.Format(UrlPanTiltContinuous, "R"));
        }

        public void PanLeft()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "L"));
        }

        public void TiltUp()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "U"));
        }

        public void TiltDown()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "D"));
        }

        public void PanLeftTiltUp()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "UL"));
        }

        public void PanRightTiltUp()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "UR"));
        }

        public void PanLeftTiltDown()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "DL"));
        }

        public void PanRightTiltDown()
        {
            RequestCommand(string.Format(UrlPanTiltContinuous, "DR"));
        }

        public void StopPanTilt()
        {
            RequestCommand(UrlPanTiltStop);
        }

        // Zoom
        public void ZoomIn()
        {
            // ZoomIn and FocusNear both send 10100, ZoomOut and FocusFar send 10200, and the stop
            // methods send 10000.
            RequestCommand(string.Format(UrlSetZoom, 10100));
        }

        public void ZoomOut()
        {
            RequestCommand(string.Format(UrlSetZoom, 10200));
        }

        public void StopZoom()
        {
            RequestCommand(string.Format(UrlSetZoom, 10000));
        }


        // Focus
        public void FocusNear()
        {
            RequestCommand(string.Format(UrlFocus, 10100));
        }

        public void FocusFar()
        {
            RequestCommand(string.Format(UrlFocus, 10200));
        }

        public void StopFocus()
        {
            RequestCommand(string.Format(UrlFocus, 10000));
        }

        public void SetAutoFocusMode(AutoFocusMode value)
        {
            // The enum member name is sent unchanged, unlike the setters that go through
            // ConvertToCgiParameter.
            RequestCommand(string.Format(UrlSetAFSetting, value.ToString()));
        }

        public string GetAutoFocusMode()
        {
            var res = RequestCommand(UrlGetAFSetting);
            var value = GetResponseValue(res);
            // Returns an empty string when the reply cannot be parsed; other values pass through
            // unchanged.
            if( value == "Off" ) { value = "OFF"; }
            return value;
        }

        public void OnePushAutoFocus()
        {
            RequestCommand(UrlAF);
        }

        // Backlight
        public void SetBacklight(BacklightMode value)
        {
            // The enum name has "Mode" removed before sending; for example, a member named
            // "AutoMode" would be sent as "Auto".
            RequestCommand(string.Format(UrlSetBacklight, ConvertToCgiParameter(value.ToString())));
        }

        public string GetBacklight()
        {
            var res = RequestCommand(UrlGetBacklight);
            var value = GetResponseValue(res);
            if (value == "Off") { value = "OFF"; }
            return value;
        }

        // HeatHaze
        public void SetHeatHaze(HeatHazeMode value)
        {
            RequestCommand(string.Format(UrlSetHeatHaze, ConvertToCgiParameter(value.ToString())));
        }

        public string GetHeatHaze()
        {
            var res = RequestCommand(UrlGetHeatHaze);
            var value = GetResponseValue(res);
            if (value == "Off") { value = "OFF"; }
            return value;
        }

        // Defog
        public void SetDefog(DefogMode value)
        {
            RequestCommand(string.Format(UrlSetDefog, ConvertToCgiParameter(value.ToString())));
        }

        public string GetDefog()
        {
            var res = RequestCommand(UrlGetDefog);
            var value = GetResponseValue(res);
            if (value == "Off") { value = "OFF"; }
            return value;
        }

        // NoiseReduction
        public void SetNoiseReduction(NoiseReductionMode value)
        {
            RequestCommand(string.Format(UrlSetNoiseReduction, value.ToString()));
        }

        public string GetNoiseReduction()
        {
            var res = RequestCommand(UrlGetNoiseReduction);
            var value = GetResponseValue(res);
            // Maps the reply to a digit string: "Off" gives "1", "Normal" gives "2", and both
            // "Strangth" and "Strength" give "3". Anything else, including an empty string, is
            // returned as is.
            if (value == "Off") { value = "1"; }
            else if (value == "Normal") { value = "2"; }
            else if (value == "Strangth") { value = "3"; }
            else if (value == "Strength") { value = "3"; }
            return value;
        }

        // WideDynamicRange
        public void SetWideDynamicRange(WideDynamicRangeMode value)
        {
            RequestCommand(string.Format(UrlSetWideDynamicRange, ConvertToCgiParameter(value.ToString())));
        }

        public string GetWideDynamicRange()
        {
            var res = RequestCommand(UrlGetWideDynamicRange);
            var value = GetResponseValue(res);
            if (value == "Off") { value = "OFF"; }
            return value;
        }

        // ImageStabilizer
        public void SetImageStabilizer(ImageStabilizerMode value)
        {
            // Sent without ConvertToCgiParameter, so the full enum name goes to the camera.
            RequestCommand(string.Format(UrlSetISSetting, value.ToString()));
        }

        public string GetImageStabilizer()
        {
            var res = RequestCommand(UrlGetISSetting);
            var value = GetResponseValue(res);
            if (value == "Off") { value = "OFF"; }
            return value;
        }

        // OpticalFilter
        public void SetOpticalFilter(OpticalFilterMode value)
        {
            RequestCommand(string.Format(UrlSetOpticalFilter, ConvertToCgiParameter(value.ToString())));
        }

        public string GetOpticalFilter()
        {
            var res = RequestCommand(UrlGetOpticalFilter);
            var value = GetResponseValue(res);
            // "VisibleLightCut" is shortened to "VLC" and "Off" to "OFF".
            if (value == "VisibleLightCut") { value = "VLC"; }
            else if (value == "Off") { value = "OFF"; }
            return value;
        }

        // PanTiltSpeed
        public void SetPanTiltSpeed(int value)
        {
            RequestCommand(string.Format(UrlSetPanTiltSpeed, value.ToString()));
        }

        public int GetPanTiltSpeed()
        {
            var res = RequestCommand(UrlGetPanTiltSpeed);
            var value = GetResponseValue(res);
            // An empty value (failed request or unparsable reply) gives -1. A non-numeric value
            // makes int.Parse throw, and that is not caught here.
            if(string.IsNullOrEmpty(value))
            {
                return -1;
            }
            return int.Parse(value);
        }

        private string ConvertToCgiParameter(string value)
        {
            // Removes every occurrence of "Mode", not only a trailing one.
            return value.Replace("Mode", "");
        }

        /// <summary>
        /// Logs the URL, sends it, then checks that the reply's result is "OK". Any exception,
        /// including the one raised by the check, is logged as a warning and swallowed. The return
        /// value is the reply text even when the check failed, or an empty string if the request
        /// itself threw, so getters may still parse a non-OK reply.
        /// </summary>
        private string RequestCommand(string url)
        {
            var res = string.Empty;
            try
            {
                LogUtil.Instance.Info(url);
                // The method string is passed as "Get", exactly as written.
                res = HttpReqUtil.Request(url, "Get");
                ValidateCommandResult(res);
            }
            catch (System.Exception e)
            {
                LogUtil.Instance.Warn(e.Message);
            }
            return res;
        }

        /// <summary>
        /// Reads ccma/output/operation/argument/value and returns the first match. Malformed XML, a
        /// null reply or no matching element all end in the catch and give an empty string.
        /// </summary>
        private string GetResponseValue(string res)
        {
            try
            {
                var doc = XDocument.Parse(res);
                var value =
                    from item
                    in doc.Elements("ccma").Elements("output").Elements("operation").Elements("argument").Elements("value")
                    select item.Value;

                return value.First();
            }
            catch(System.Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same as GetResponseValue but reads ccma/output/result; any failure gives an empty
        /// string, which the validation then treats as not OK.
        /// </summary>
        private string GetResponseResult(string res)
        {
            try
            {
                var doc = XDocument.Parse(res);
                var value =
                    from item
                    in doc.Elements("ccma").Elements("output").Elements("result")
                    select item.Value;

                return value.First();
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        private void ValidateCommandResult(string res)
        {
            if (GetResponseResult(res) != "OK")
            {
                // The whole reply becomes the exception message, so RequestCommand logs the full
                // body.
                throw new System.Exception(res);
            }
        }
    }
}
