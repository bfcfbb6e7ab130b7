/*
 * Reports whether the device looks rooted using three checks joined by ||, so the first positive
 * one stops the rest. The checks look at a build tag, at known su file locations and at whether
 * which finds su. Each check logs its own exception to App Center and answers false, so a failing
 * check counts as not rooted.
 */
using System;
using System.IO;
using Java.IO;
namespace ELBEREN.Droid
{
	public class RootUtil
	{
        public static bool IsDeviceRooted()
        {
            return HasTestKeysTag() || HasSuFiles() || IsSuOnPath();
        }

        private static bool HasTestKeysTag()
        {
            try
            {
                var buildTags = Android.OS.Build.Tags;
                // test-keys marks a build signed with test keys rather than the vendor's release
                // keys.
                return ((buildTags != null) && buildTags.Contains("test-keys"));
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
           
        }

        private static bool HasSuFiles()
        {
            try
            {
                string[] paths = { "/system/app/Superuser.apk", "/sbin/su", "/system/bin/su", "/system/xbin/su", "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su", "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su" };
                foreach (String path in paths)
                {
                    if (new Java.IO.File(path).Exists()) return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;
            }
        }
        private static bool IsSuOnPath()
        {
            Java.Lang.Process process = null;
            try
            {
                // Any line printed by which means su was found. When the which binary is absent,
                // Exec throws, which is logged and read as not rooted. The finally block ends the
                // child process in every case.
                process = Java.Lang.Runtime.GetRuntime().Exec(new string[] { "/system/xbin/which", "su" });
                BufferedReader reader = new BufferedReader(new InputStreamReader(process.InputStream));
                if (reader.ReadLine() != null) return true;
                return false;
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                return false;

            }
            finally
            {
                if (process != null) process.Destroy();
            }
        }
    }
}
