/*
 * Four states, Pending, Executing, Success and Failed, with underlying values 0 to 3 in
 * declaration order.
 */
namespace Dalnolia.Mobile.Configuracao
{
    public enum ConfDownloadState
    {
        Pending,
        Executing,
        Success,
        Failed
    }
}
