/*
 * Holds the settings model that ConfigDAO writes to JSON, plus the string encryption it applies to
 * camera credentials. CryptString derives an AES key and IV from a passphrase with PBKDF2 and
 * converts text to Base64 ciphertext and back. CameraData keeps its plain credentials only in
 * memory (JsonIgnore), next to the encrypted forms that are serialized. ConfigData groups the
 * camera list with the key maps, a refresh interval and a camera limit; its KeyUpMap is likewise
 * never serialized.
 */
using SXController.Utility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SXController.Config {
    public class CryptString {
        // パスフレーズからIVとKeyを生成する
        private static (byte[] Key, byte[] IV) GenerateKey(string passPhrase, int keySize, int blockSize) {
            byte[] saltBytes = System.Text.Encoding.UTF8.GetBytes("SXController.Config");

            // PBKDF2でハッシュ値を作り、AESのKeyの長さとIVの長さに分けて返す
            var rfc2898 = new System.Security.Cryptography.Rfc2898DeriveBytes(passPhrase, saltBytes);
            byte[] key = rfc2898.GetBytes(keySize / 8);
            byte[] iv = rfc2898.GetBytes(blockSize / 8);
            return (key, iv);
        }

        /// <summary>
        /// Returns the AES ciphertext as Base64, using the AesManaged defaults (CBC mode with PKCS7
        /// padding). Padding always adds at least one byte: a 5-byte input becomes 16 bytes and 24
        /// Base64 characters, and an empty string still yields 24 characters. A null plainText
        /// throws ArgumentNullException.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase) {
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            using (var aesAlg = new System.Security.Cryptography.AesManaged()) {
                (byte[] Key, byte[] IV) = GenerateKey(passPhrase, aesAlg.KeySize, aesAlg.BlockSize);
                using (var encryptor = aesAlg.CreateEncryptor(Key, IV)) {
                    using (var msEncrypt = new System.IO.MemoryStream()) {
                        using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write)) {
                            csEncrypt.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Writes the padded last block. Without this call the output would
                            // lack that block and Decrypt would fail on it.
                            csEncrypt.FlushFinalBlock();
                            csEncrypt.Close();
                            // MemoryStream.ToArray still returns the data after the CryptoStream
                            // has closed the underlying stream.
                            return System.Convert.ToBase64String(msEncrypt.ToArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt using the same derived key and IV. Invalid Base64 throws
        /// FormatException and a null argument throws ArgumentNullException. A wrong passphrase or
        /// altered ciphertext can throw CryptographicException during the padding check.
        /// ConfigDAO.Deserialize catches all of these and returns null.
        /// </summary>
        public static string Decrypt(string encryptText, string passPhrase) {
            byte[] encryptedBytes = System.Convert.FromBase64String(encryptText);

            using (var aesAlg = new System.Security.Cryptography.AesManaged()) {
                (byte[] Key, byte[] IV) = GenerateKey(passPhrase, aesAlg.KeySize, aesAlg.BlockSize);
                using (var decryptor = aesAlg.CreateDecryptor(Key, IV)) {
                    using (var msDecrypt = new MemoryStream(encryptedBytes, false)) {
                        using (var msPlain = new MemoryStream()) {
                            using (var csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read)) {
                                var buf = new byte[4096];
                                var size = 0;
                                // Reads in 4096-byte chunks until Read returns 0; padding is
                                // stripped as the final block is read.
                                while ((size = csDecrypt.Read(buf, 0, buf.Length)) > 0) {
                                    msPlain.Write(buf, 0, size);
                                }
                                csDecrypt.Close();
                                msDecrypt.Close();
                                var decryptBytes = msPlain.ToArray();
                                return System.Text.Encoding.UTF8.GetString(decryptBytes);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// カメラデータ
    /// </summary>
    public class CameraData {
        /// <summary>
        /// カメラ名
        /// </summary>
        public string CameraName {
            get;
            set;
        }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [JsonIgnore]
        public string UserName {
            // Plain value held only in memory. ConfigDAO.Deserialize fills it from
            // EncryptUserName, and Serialize re-encrypts it.
            get;set;
        }

        /// <summary>
        /// パスワード
        /// </summary>
        [JsonIgnore]
        public string Password {
            // Plain value held only in memory, filled from and re-encrypted into EncryptPassword
            // by ConfigDAO.
            get;set;
        }

        /// <summary>
        /// 暗号化済みユーザー名
        /// </summary>
        public string EncryptUserName {
            // Base64 ciphertext written to JSON; overwritten on every Serialize.
            get;set;
        }

        /// <summary>
        /// 暗号化済みパスワード
        /// </summary>
        public string EncryptPassword {
            get;set;
        }

        /// <summary>
        /// IPアドレス
        /// </summary>
        public string IpAddress {
            get;set;
        }

        /// <summary>
        /// ポート
        /// </summary>
        public string Port {
            get;set;
        }

        /// <summary>
        /// バインド IPアドレス
        /// </summary>
        public string IPEndPoint {
            get;set;
        }

        /// <summary>
        /// 表示用の文字列を取得します
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // For example, a CameraName of front and an IpAddress of host give "front (host)". A
            // null part becomes empty text in the concatenation.
            return this.CameraName + @" (" + this.IpAddress + @")";
        }
    }

    /// <summary>
    /// 設定ファイルクラス
    /// </summary>
    public class ConfigData {
        /// <summary>
        /// カメラ登録リストを取得または設定します
        /// </summary>
        public ObservableCollection<CameraData> CameraList {
            get;
            set;
        }
        
        /// <summary>
        /// 最終操作インデックスを取得または設定します
        /// </summary>
        public int LastCameraIndex {
            get;
            set;
        }

        /// <summary>
        /// KeyDownMapName
        /// </summary>
        public Dictionary<int, KeyDownMapName> KeyDownMapName {
            // Maps an int code to a mode name; the defaults register six entries.
            get;
            set;
        }

        /// <summary>
        /// KeyDownMap
        /// </summary>
        public Dictionary<int , Dictionary<int, string>> KeyDownMap {
            // The outer key is a mode index. Each inner map binds int key codes to CameraCommand
            // member names stored as strings, and CreateKeyUpMap requires inner map 0.
            get;
            set;
        }

        /// <summary>
        /// KeyUpMap
        /// </summary>
        [JsonIgnore]
        public Dictionary<int, string> KeyUpMap {
            // Rebuilt by ConfigDAO on every load and never written to the file.
            get;
            set;
        }

        /// <summary>
        /// カメラ情報更新間隔(ms)
        /// </summary>
        public int SettingUpdateInterval {
            get;
            set;
        }

        /// <summary>
        /// カメラ登録数上限
        /// </summary>
        public int CameraListCountMax {
            // Set to 200 by ConfigDAO.CreateConfig; nothing in this class enforces the limit.
            get;
            set;
        }
    }
}
