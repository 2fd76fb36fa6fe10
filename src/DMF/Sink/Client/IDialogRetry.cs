using System;

namespace DMF.Sink.Client
{
    /// <summary>The UI the connection layer uses when the server connection fails.</summary>
    public interface IDialogRetry
    {
        bool ConnectionLostCalled { get; }

        bool Terminate { get; set; }

        /// <summary>Offers to retry; false means give up.</summary>
        bool ShowDialog(Exception ex);

        /// <summary>Shows the final connection error.</summary>
        void ShowMessage(Exception ex);

        void Close();

        void Refresh();
    }
}
