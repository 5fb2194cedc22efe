/*
 * Wraps log4net setup, logger access and log clean-up. Initialize must run first, because Rotation
 * finds the log folder through the DailyFileAppender on the root logger, and that appender is
 * defined by the configuration file.
 */
using log4net;
using log4net.Appender;
using System;
using System.IO;
using System.Reflection;

namespace SXController.Utility {
    class LogUtil {
        public static void Initialize() {
            log4net.Config.XmlConfigurator.Configure(new FileInfo(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName + @"\log4net.config"));
        }

        /// <summary>
        /// Returns a logger named after LogUtil itself on every call, so all entries share one
        /// logger name.
        /// </summary>
        public static ILog Instance {
            get {
                return log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            }
        }

        public static void Rotation() {
            //ログ保存パス情報の取得
            log4net.Repository.Hierarchy.Hierarchy h = (log4net.Repository.Hierarchy.Hierarchy)LogUtil.Instance.Logger.Repository;
            string logPath = Path.GetDirectoryName(((FileAppender)h.Root.GetAppender("DailyFileAppender")).File);

            //ログのバックアップファイルを取得
            var files = Directory.GetFiles(logPath);

            //現在時刻取得
            var nowDateTime = DateTime.Now;

            //指定日付以前のログのバックアップファイルを削除
            foreach (var file in files) {
                //日時部分
                string[] date = Path.GetFileNameWithoutExtension(file).Split('_');
                try {

                    // The text before the first underscore is read as yyyyMMdd. A file is deleted
                    // once that date plus 14 days is earlier than now: one dated 15 days ago is
                    // removed, one dated 13 days ago is kept.
                    if (DateTime.ParseExact(date[0], "yyyyMMdd", null).AddDays(14) < nowDateTime) {
                        File.Delete(file);
                    }
                } catch {
                    // Any file whose name does not parse this way is deleted as well, including
                    // files in that folder that are not logs.
                    File.Delete(file);
                }

            }
        }
    }
}
