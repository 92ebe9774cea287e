/*
 * Checks the listed permissions and requests only the missing ones, then waits for MainActivity's
 * result event; when every one is already granted it answers true at once.
 */
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Dalnolia.Mobile.OpAssist.Shared;

namespace Dalnolia.Mobile.Bus.Droid
{
    /// <summary>
    /// Asks for the runtime permissions the device services need (location, phone state) and
    /// answers with the result MainActivity receives.
    /// </summary>
    public class PermissionsService : IPermissionsService
    {
        private static readonly string[] Permissoes =
        {
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessCoarseLocation,
            Manifest.Permission.ReadPhoneState
        };

        public Task<bool> AllPermissionsGranted()
        {
            // The current activity must be a MainActivity, or this cast throws.
            var activity = (MainActivity)MainApplication.CurrentContext;
            var faltando = Permissoes.Where(p => ContextCompat.CheckSelfPermission(activity, p) != Permission.Granted).ToArray();
            if (faltando.Length == 0)
            {
                return Task.FromResult(true);
            }

            var resultado = new TaskCompletionSource<bool>();
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            MainActivity.PermissionsDelegate onResult = null;
            onResult = allowed =>
            {
                // Detaching on the first result keeps later permission answers from reaching this
                // task.
                activity.OnPermissionsServiceResult -= onResult;
                resultado.TrySetResult(allowed);
            };
            // Subscribed before the request is made, so an immediate answer is not missed.
            activity.OnPermissionsServiceResult += onResult;
            ActivityCompat.RequestPermissions(activity, faltando, 0);
            return resultado.Task;
        }
    }
}
