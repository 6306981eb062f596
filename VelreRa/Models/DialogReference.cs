using System;

namespace VelreRa.Models
{
    /// <summary>
    /// A shown dialog and the action that dismisses it.
    /// </summary>
    public class DialogReference
    {
        readonly object dialog;
        readonly Action<object> dismissAction;

        public DialogReference(object dialog, Action<object> dismissAction)
        {
            this.dialog = dialog;
            this.dismissAction = dismissAction;
        }

        /// <summary>
        /// True once the user has closed the dialog through one of its own buttons or items.
        /// </summary>
        public bool IsDismissedByUser { get; private set; }

        public void Dismiss()
        {
            dismissAction?.Invoke(dialog);
        }

        public static void DialogDismissedByUser(DialogReference reference)
        {
            reference.IsDismissedByUser = true;
        }
    }

    public class DialogReferenceType<T> : DialogReference
    {
        public DialogReferenceType(object dialog, Action<object> dismissAction, T dialogResult)
            : base(dialog, dismissAction)
        {
            DialogResult = dialogResult;
        }

        public T DialogResult { get; set; }
    }
}
