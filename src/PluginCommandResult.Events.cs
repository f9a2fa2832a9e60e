/*
 * Pairs of subscribe and unsubscribe helpers for two command results. One pair follows a session's
 * state and progress events, and the other follows the tools application's project-loaded event.
 * Each unsubscribe removes the same handlers its subscribe added.
 */
namespace BraveLix
{
    public partial class SelvatroToolsCommandResult
    {
        private void SubscribeForEvents()
        {
            // When there is no session there is nothing to follow, and unsubscribing skips it too.
            if (Session != null)
            {
                Session.OnSessionState += SelvatroSession_OnSessionState;
                Session.OnSessionProgress += SelvatroSession_OnSessionProgress;
            }
        }

        private void UnSubscribeForEvents()
        {
            if (Session != null)
            {
                Session.OnSessionState -= SelvatroSession_OnSessionState;
                Session.OnSessionProgress -= SelvatroSession_OnSessionProgress;
            }
        }
    }

    public partial class CreateSelvatroToolsProjectCommandResult
    {
        private void SubscribeForEvents()
        {
            PluginExtension.Instance.Application.OnProjectLoaded += Application_OnProjectLoaded;
        }

        private void UnSubscribeForEvents()
        {
            PluginExtension.Instance.Application.OnProjectLoaded -= Application_OnProjectLoaded;
        }
    }
}
