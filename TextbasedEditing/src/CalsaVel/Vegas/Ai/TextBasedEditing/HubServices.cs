/*
 * Lets the text-based editing feature open only after three checks, run in order by
 * HubAccessAllowed: the host is not in trial mode, the user is logged in to the hub, and the plan
 * allows speech-to-text. RequireHubLoginAsync shows the login dialog through VerifyHubLogin only
 * when no login exists yet. IsFeatureEnabledAsync then asks the hub for the account's limitations.
 * Dialog work goes through RunOnUIThread, which uses the WPF dispatcher when an Application exists
 * and otherwise runs inline. ShowVegasMessageBox uses the vegas property as the dialog owner, so
 * HubAccessAllowed assigns it before any message can appear.
 */
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.SdkInterface;
using CalsaVel.Vegas.VegasUtilities;
using STTClient.Model;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers;
using Application = System.Windows.Application;

namespace CalsaVel.Vegas.Ai.TextBasedEditing
{
    public class HubServices
    {
        public Vegas vegas { get; set; }
        /// <summary>
        /// The order matters. A trial is rejected before any login dialog, and the plan is checked
        /// only after login. vegas is kept for the message boxes.
        /// </summary>
        public async Task<bool> HubAccessAllowed(Vegas vegas)
        {
            // Set first: the error messages below use it as the dialog owner.
            this.vegas = vegas;
            if (vegas.IsTrialMode)
            {
                ShowErrorMessage(Vegas.LRZ("Text2Speech.Message.Requires365License.Description"), Vegas.LRZ("Text2Speech.Message.Note.Title"));
                return false;
            }
            bool isLoggedIn = await RequireHubLoginAsync();
            if (!isLoggedIn)
            {
                return false;
            }

            bool isAllowed = await IsFeatureEnabledAsync();
            if (!isAllowed)
            {
                ShowErrorMessage(Vegas.LRZ("Text2Speech.Message.Requires365License.Description"), Vegas.LRZ("Text2Speech.Message.Note.Title"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false without calling the hub when not logged in. The feature counts as enabled
        /// only when STT.MaxSecond is above zero. A null limitation makes the lifted comparison
        /// null &gt; 0, which is false. An exception from GetLimitations, or from reading STT when
        /// it is null, is logged and also gives false.
        /// </summary>
        public async Task<bool> IsFeatureEnabledAsync()
        {
            if (!IsHubLoggedIn)
            {
                return false;
            }

            try
            {
                Limitation limitation = await MxHubUser.Instance.GetLimitations();
                return limitation?.STT.MaxSecond > 0;
            }
            catch (Exception e)
            {
                string message = "TBE: Exception in IsFeatureEnabledAsync(): GetLimitations() " + e.Message;
                ArrangersUserControl.Logger?.Error(message);
                return false;
            }
        }

        /// <summary>
        /// Passes false, so a cancelled dialog shows no error and throws nothing. The login state
        /// is read again afterwards, which is how a cancelled login returns false.
        /// </summary>
        public async Task<bool> RequireHubLoginAsync()
        {
            if (!IsHubLoggedIn)
            {
                await VerifyHubLogin(false);
            }
            return IsHubLoggedIn;
        }

        public bool IsHubLoggedIn
        {
            get
            {
                return MxHubUser.Instance.IsLoggedIn();
            }
        }

        /// <summary>
        /// On the dispatcher path the returned task completes after the action has run there.
        /// Otherwise the action runs synchronously on the calling thread.
        /// </summary>
        private async Task RunOnUIThread(Action action)
        {
            if (System.Windows.Application.Current != null && System.Windows.Application.Current.Dispatcher != null)
            {
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(action);
            }
            else
            {
                action.Invoke();
            }
        }

        public async Task VerifyHubLogin(bool showErrorOnCancel = true)
        {
            await RunOnUIThread(()=> InternalVerifyHubLogin(showErrorOnCancel));
        }

        /// <summary>
        /// The authentication provider is set before any login check. When showErrorOnCancel is
        /// true, a failed login shows a message and then throws, and the exception reaches the
        /// caller through the awaited RunOnUIThread.
        /// </summary>
        private void InternalVerifyHubLogin(bool showErrorOnCancel)
        {
            HubLoginState.Instance.SetAuthenticationProvider();

            // Some VEGAS applications place login in the menu.  If already logged in, no need to force a login dialog.
            bool success = IsHubLoggedIn || HubLoginState.Instance.ShowLoginDialogWithNotify();
            if (!success && showErrorOnCancel)
            {
                const string message = "TBE: login cancelled or failed";
                ShowErrorMessage(Vegas.LRZ("Text2Speech.ErrLogin"), "VEGAS Hub Login");

                throw new Exception(message);
            }
        }

        public void ShowErrorMessage(string message, string title)
        {
            // The task is not awaited, so on the dispatcher path this returns before the box
            // closes. Inline, it blocks until the box closes.
            RunOnUIThread(() => ShowVegasMessageBox(title, message));
        }

        /// <summary>
        /// WasCancelled is cleared before showing the dialog, so the result reflects only this
        /// showing. It is true unless the modal dialog records a cancel.
        /// </summary>
        public bool ShowVegasMessageBox(string title, string description, bool showCancel = false, bool yesOrNo = false)
        {
            InformationDialog dialog = new CalsaVel.Vegas.VegasUtilities.InformationDialog(vegas,
                false, showCancel, yesOrNo, false, false, "", "", false);
            dialog.m_dlgArgs.WasCancelled = false;
            dialog.m_dlgArgs.Title = title;
            dialog.m_dlgArgs.Description = description;
            dialog.SetupDialogStrings();
            dialog.ShowDialog();
            return !dialog.m_dlgArgs.WasCancelled;
        }

    }
}
