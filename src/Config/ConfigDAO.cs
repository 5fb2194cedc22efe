/*
 * Loads and saves the application settings as an indented JSON file in the entry assembly's
 * directory. Deserialize reads the file when it exists and decrypts each camera's stored user name
 * and password into the plain properties that JSON skips. When the file is missing, it builds
 * defaults with CreateConfig and writes them at once through Serialize. Serialize works the other
 * way, encrypting the plain credentials into the stored fields before writing. Both successful
 * load paths end in CreateKeyUpMap, which derives key-release commands from mode 0 of the key-down
 * map, so a returned config always carries a KeyUpMap that is never saved.
 */
using System.IO;
using System.Reflection;
using System.Text.Json;
using SXController.Utility;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;

namespace SXController.Config {

    public class ConfigDAO {
        /// <summary>
        /// ファイル暗号キー
        /// </summary>
        private const string keyString = @"{CONFIG-ENCRYPTION-KEY-PLACEHOLDER}";
        /// <summary>
        /// File name only; GetConfigFilePath joins it to the entry assembly's directory.
        /// </summary>
        public const string ConfigFileName = @"config.json";

        /// <summary>
        /// Returns the settings with plain credentials and KeyUpMap filled in, or null when
        /// reading, parsing or decrypting throws; the error message and stack trace are logged
        /// before that. A missing file is not an error: defaults are created and written to disk.
        /// Exceptions from CreateKeyUpMap and from writing the default file are not caught here and
        /// reach the caller.
        /// </summary>
        public static ConfigData Deserialize() {
            ConfigData configData = null;
            string configFilePath = GetConfigFilePath();
            if (File.Exists(configFilePath)) {
                // JSON設定
                try {
                    // ファイル読込
                    configData = JsonSerializer.Deserialize<ConfigData>(File.ReadAllText(configFilePath));
                    // 暗号化してないアカウント情報の取得
                    foreach (CameraData cameraData in configData.CameraList) {
                        // A JSON literal null, a missing CameraList or a missing encrypted field
                        // each throws inside this try (a null dereference, or Base64 decoding of
                        // null), so such files also make the method return null.
                        cameraData.UserName = CryptString.Decrypt(cameraData.EncryptUserName, keyString);
                        cameraData.Password = CryptString.Decrypt(cameraData.EncryptPassword, keyString);
                    }
                } catch (Exception e) {
                    LogUtil.Instance.Error(e.Message);
                    LogUtil.Instance.Error(e.StackTrace);
                    // Returning here skips CreateKeyUpMap, so callers must check for null before
                    // using any member.
                    return null;
                }
            } else {
                configData = CreateConfig();
                // Saving right away creates the file, so the next start takes the read branch.
                // Serialize also fills the encrypted fields on these in-memory cameras.
                Serialize(configData);
            }
            // Runs after both the read branch and the default branch, because KeyUpMap is
            // JsonIgnore and never comes from the file.
            CreateKeyUpMap(configData);
            return configData;
        }

        /// <summary>
        /// Mutates the given object: each camera's EncryptUserName and EncryptPassword are
        /// overwritten from the current plain values, so edits made to the plain properties are
        /// what reach disk. A null UserName or Password makes Encrypt throw, and nothing is caught
        /// here. The file is then left as it was, but cameras earlier in the list already hold new
        /// encrypted values.
        /// </summary>
        public static void Serialize(ConfigData cfg) {
            var options = new JsonSerializerOptions { WriteIndented = true };
            // 各カメラのアカウント情報を暗号化します
            foreach (CameraData cameraData in cfg.CameraList) {
                cameraData.EncryptUserName = CryptString.Encrypt(cameraData.UserName, keyString);
                cameraData.EncryptPassword = CryptString.Encrypt(cameraData.Password, keyString);
            }
            // 設定ファイルの出力
            string json = JsonSerializer.Serialize(cfg, options);
            // Overwrites the whole file. KeyUpMap, UserName and Password are left out by their
            // JsonIgnore attributes.
            File.WriteAllText(GetConfigFilePath(), json);
        }

        /// <summary>
        /// 設定ファイルパスを取得します。
        /// </summary>
        /// <returns></returns>
        private static string GetConfigFilePath() {
            // Uses the entry assembly's location, so the file sits next to the launched executable
            // regardless of the working directory.
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), ConfigFileName);
        }

        /// <summary>
        /// Builds the first-run settings: one camera, a table of mode names, a key-down map holding
        /// only mode 0, a 5000 ms refresh interval and a limit of 200 cameras. The credentials are
        /// set here in plain form and become encrypted only when Serialize runs.
        /// </summary>
        private static ConfigData CreateConfig() {
            ConfigData config = new ConfigData {
                CameraList = new ObservableCollection<CameraData> {
                    new CameraData {
                        // デフォルトカメラ
                        CameraName = "default",
                        UserName = "administrator",
                        Password = "admin12345",
                        IpAddress = "192.168.1.10",
                        Port = "8081",
                        IPEndPoint = "192.168.1.101",
                    },
                },
                // デフォルトで表示するカメラのインデックス
                LastCameraIndex = 0,
                KeyDownMapName = new Dictionary<int, KeyDownMapName> {
                    { 0 , Config.KeyDownMapName.Default },
                    { 113, Config.KeyDownMapName.AutoFocus },
                    { 114, Config.KeyDownMapName.BackLight },
                    { 117, Config.KeyDownMapName.NoiseReduction },
                    { 118, Config.KeyDownMapName.WideDynamicRange },
                    { 119, Config.KeyDownMapName.ImageStabilizer },
                },
                KeyDownMap = new Dictionary<int , Dictionary<int , string>>()
            };
            // ID[0]モード デフォルトキー割当
            var default0map = new Dictionary<int , string> {
                //カメラ設定 オートフォーカス
                //カメラ設定 逆光補正
                //カメラ設定 デフォグ
                //カメラ設定 ノイズリダクション
                //カメラ設定 WDR
                //カメラ設定 手ブレ補正
                //カメラ設定 光学フィルタ制御
                //カメラ設定 デジタルズーム
                //カメラ操作 ズーム/フォーカス
                //カメラ操作 ワンプッシュAF
                //カメラ操作 パン・チルト(上下左右と斜め)
                { 49 , CameraCommand.AutoFocusModeOff.ToString() },
                { 81 , CameraCommand.AutoFocusModeContinuous.ToString() },
                { 65 , CameraCommand.AutoFocusModeQuick.ToString() },
                { 50 , CameraCommand.BacklightOff.ToString() },
                { 87 , CameraCommand.Backlight1.ToString() },
                { 83 , CameraCommand.Backlight2.ToString() },
                { 51 , CameraCommand.HeatHazeOff.ToString() },
                { 69 , CameraCommand.HeatHaze1.ToString() },
                { 68 , CameraCommand.HeatHaze2.ToString() },
                { 67 , CameraCommand.HeatHaze3.ToString() },
                { 52 , CameraCommand.DefogOff.ToString() },
                { 82 , CameraCommand.Defog1.ToString() },
                { 70 , CameraCommand.Defog2.ToString() },
                { 86 , CameraCommand.Defog3.ToString() },
                { 53 , CameraCommand.NoiseReductionOff.ToString() },
                { 84 , CameraCommand.NoiseReductionNormal.ToString() },
                { 71 , CameraCommand.NoiseReductionStrangth.ToString() },
                { 54 , CameraCommand.WideDynamicRangeOff.ToString() },
                { 89 , CameraCommand.WideDynamicRange1.ToString() },
                { 72 , CameraCommand.WideDynamicRange2.ToString() },
                { 55 , CameraCommand.ImageStabilizerOff.ToString() },
                { 85 , CameraCommand.ImageStabilizerOIS.ToString() },
                { 74 , CameraCommand.ImageStabilizerEIS.ToString() },
                { 77 , CameraCommand.ImageStabilizerAuto.ToString() },
                { 56 , CameraCommand.OpticalFilterOff.ToString() },
                { 73 , CameraCommand.OpticalFilterVisibleLightCut.ToString() },
                { 57 , CameraCommand.DigitalZoom.ToString() },
                { 160 , CameraCommand.ZoomIn.ToString() },
                { 162 , CameraCommand.ZoomOut.ToString() },
                { 164 , CameraCommand.FocusNear.ToString() },
                { 165 , CameraCommand.FocusFar.ToString() },
                { 32 , CameraCommand.OnePushAutoFocus.ToString() },
                { 37 , CameraCommand.PanLeft.ToString() },
                { 39 , CameraCommand.PanRight.ToString() },
                { 38 , CameraCommand.TiltUp.ToString() },
                { 40 , CameraCommand.TiltDown.ToString() },
                { 36 , CameraCommand.PanLeftTiltUp.ToString() },
                { 33 , CameraCommand.PanRightTiltUp.ToString() },
                { 35 , CameraCommand.PanLeftTiltDown.ToString() },
                { 34 , CameraCommand.PanRightTiltDown.ToString() },
            };
            // Mode 0 must exist, because CreateKeyUpMap reads KeyDownMap[0] and looks up the pan,
            // tilt, zoom and focus commands in it.
            config.KeyDownMap.Add(0 , default0map);
            // Milliseconds, as documented on the ConfigData property.
            config.SettingUpdateInterval = 5000;
            config.CameraListCountMax = 200;
            return config;
        }

        /// <summary>
        /// Builds KeyUpMap from KeyDownMap[0]. It finds the key bound to each of twelve movement
        /// commands and maps that key to the matching stop command: the eight pan/tilt directions
        /// go to StopPanTilt, zoom in and out to StopZoom, and focus far and near to StopFocus.
        /// With the defaults, key 37 (PanLeft) maps to StopPanTilt and key 160 (ZoomIn) maps to
        /// StopZoom. If any of these commands is missing from mode 0, First throws
        /// InvalidOperationException; if mode 0 itself is missing, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private static void CreateKeyUpMap(ConfigData config) {
            //KeyDownMap[0]の値からKeyUp用のKeyMapを作成
            config.KeyUpMap = new Dictionary<int , string>();
            var KeyDownMap0 = config.KeyDownMap[0];
            // If one command is bound to several keys, First returns just one matching entry, so
            // only that key gets a release command.
            var panleft = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanLeft.ToString());
            // Each command is matched in its own entry of KeyDownMap0, and dictionary keys are
            // unique, so these Adds cannot collide.
            config.KeyUpMap.Add(panleft.Key, Config.CameraCommand.StopPanTilt.ToString());
            var panright = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanRight.ToString());
            config.KeyUpMap.Add(panright.Key, Config.CameraCommand.StopPanTilt.ToString());
            var tiltUp = KeyDownMap0.First(c => c.Value == Config.CameraCommand.TiltUp.ToString());
            config.KeyUpMap.Add(tiltUp.Key, Config.CameraCommand.StopPanTilt.ToString());
            var tiltDown = KeyDownMap0.First(c => c.Value == Config.CameraCommand.TiltDown.ToString());
            config.KeyUpMap.Add(tiltDown.Key, Config.CameraCommand.StopPanTilt.ToString());
            var panleftTiltUp = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanLeftTiltUp.ToString());
            config.KeyUpMap.Add(panleftTiltUp.Key, Config.CameraCommand.StopPanTilt.ToString());
            var panleftTiltDown = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanLeftTiltDown.ToString());
            config.KeyUpMap.Add(panleftTiltDown.Key, Config.CameraCommand.StopPanTilt.ToString());
            var panrightTiltUp = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanRightTiltUp.ToString());
            config.KeyUpMap.Add(panrightTiltUp.Key, Config.CameraCommand.StopPanTilt.ToString());
            var panrightTiltDown = KeyDownMap0.First(c => c.Value == Config.CameraCommand.PanRightTiltDown.ToString());
            config.KeyUpMap.Add(panrightTiltDown.Key, Config.CameraCommand.StopPanTilt.ToString());
            var zoomIn = KeyDownMap0.First(c => c.Value == Config.CameraCommand.ZoomIn.ToString());
            config.KeyUpMap.Add(zoomIn.Key, Config.CameraCommand.StopZoom.ToString());
            var zoomOut = KeyDownMap0.First(c => c.Value == Config.CameraCommand.ZoomOut.ToString());
            config.KeyUpMap.Add(zoomOut.Key, Config.CameraCommand.StopZoom.ToString());
            var focusFar = KeyDownMap0.First(c => c.Value == Config.CameraCommand.FocusFar.ToString());
            config.KeyUpMap.Add(focusFar.Key, Config.CameraCommand.StopFocus.ToString());
            var focusNear = KeyDownMap0.First(c => c.Value == Config.CameraCommand.FocusNear.ToString());
            config.KeyUpMap.Add(focusNear.Key, Config.CameraCommand.StopFocus.ToString());
        }
    }
}
