/*
 * Exposes Android device identifiers through IDeviceIdService. Init registers this class as a
 * singleton in the IoC container. Each property looks up the telephony service again on every
 * access, and HashId turns the device identifier into a short SHA-1 digest.
 */
using System.Security.Cryptography;
using Android.App;
using Android.OS;
using Android.Telephony;
using Dalnolia.Mobile.IoC;

namespace Dalnolia.Mobile.Plugin.Droid
{
    public class DeviceIdService : IDeviceIdService
    {
        public static void Init()
        {
            IoCContainer.Instance.RegisterSingleton<IDeviceIdService, DeviceIdService>();
        }

        private TelephonyManager Telephony => Application.Context.GetSystemService(Android.Content.Context.TelephonyService) as TelephonyManager;
        /// <summary>
        /// Below Android 8.0 (API 26) the legacy DeviceId property is read; from API 26 on, Imei is
        /// read instead.
        /// </summary>
        public string DeviceId => Build.VERSION.SdkInt < BuildVersionCodes.O ? Telephony.DeviceId : Telephony.Imei; 
        
        public string TelephonyId => Telephony.DeviceId;

        public string HashId => GetHashId(DeviceId);

        private string GetHashId(string id)
        {
            byte[] hashedCertThumbprint;
            int certByteHashLength = 8;

            using (SHA1 sha = SHA1.Create())
            {
                hashedCertThumbprint = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id));
            }

            if (hashedCertThumbprint == null)
                return null;

            // Only the first 8 of SHA-1's 20 bytes are kept, and each becomes two lowercase hex
            // digits, so the result is 16 characters long.
            byte[] trimmedHashCode = new byte[certByteHashLength];
            System.Array.Copy(hashedCertThumbprint, trimmedHashCode, certByteHashLength);


            System.Text.StringBuilder certIdHex = new System.Text.StringBuilder();
            foreach (byte b in trimmedHashCode)
            {
                certIdHex.Append(b.ToString("x2"));
            }

            return certIdHex.ToString();
        }
    }
}
