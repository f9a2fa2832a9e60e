/*
 * Wraps a ProgressDialog so that session state and progress events open, update and close it;
 * IsStarted gates each call to the dialog, and a new dialog is made for each Running state.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using System.Diagnostics;

using jpcomLib;

namespace BraveLix
{
    public class ProgressBar
    {
        ProgressDialog Dialog;
        bool IsStarted = false;

        public ProgressBar()
        {
        }

        public void Start()
        {
            // A dialog still shown from an earlier Running state is closed first.
            End();

            try
            {
                Dialog = new ProgressDialog();
                Dialog.Start();
                IsStarted = true;
            }
            catch (Exception cex)
            {
                // If the dialog cannot be shown, IsStarted stays false, so SetPercent and SetText
                // do nothing until the next Start.
                Trace.Message("--->" + cex.Message);
            }
        }

        public void End()
        {
            if (IsStarted)
            {
                IsStarted = false;
                Dialog.Stop();
            }

            Dialog = null;
        }

        public void SetPercent(int percent)
        {
            if (IsStarted)
            {
                Dialog.Progress(percent);
                // Reaching the maximum closes the dialog; with the bar's default maximum of 100,
                // SetPercent(100) calls End.
                if (percent == Dialog.GetMaxValue())
                {
                    End();
                }
            }
        }

        public void SetText(string text)
        {
            if (IsStarted)
            {
                Dialog.SetText(text);
            }
        }

        public void OnSessionState(ESessionState arg)
        {
            switch (arg)
            {
                // Other states leave the dialog as it is.
                case ESessionState.Running: Start(); break;
                case ESessionState.Finished: End(); break;
            }
        }

        public void OnSessionProgress(int arg, string msg)
        {
            // Percent comes first, so a value equal to the maximum ends the dialog and the message
            // of that same call is dropped.
            SetPercent(arg);
            SetText(msg);
        }
    }
}
