/*
 * Shows an action sheet of options with a cancel button; callbacks receive cancel and item clicks,
 * and the task yields a string-typed dialog reference.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Models;

namespace VelreRa.DependencyServices
{
    public interface IExtendedActionSheetService
    {
        Task<DialogReferenceType<string>> DisplayActionSheet(
            string title,
            string cancelButtonText,
            Action cancelAction,
            Action<string> itemClickedAction,
            params string[] options);
    }
}
