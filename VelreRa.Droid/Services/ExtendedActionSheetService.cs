using System;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using VelreRa.DependencyServices;
using VelreRa.Models;
[assembly: Xamarin.Forms.Dependency(typeof(VelreRa.Droid.Services.ExtendedActionSheetService))]

namespace VelreRa.Droid.Services
{
    /// <summary>
    /// Servicio para manejar dialogos de acciones en forma de lista.
    ///
    /// Devuelve la opción seleccionada.
    /// </summary>
    public class ExtendedActionSheetService : IExtendedActionSheetService
    {
        /// <summary>
        /// Despliega opciones para elegir en un menú
        /// </summary>
        /// <param name="title">Cabecera del menú</param>
        /// <param name="cancelButtonText">Texto del botón para cancelar</param>
        /// <param name="cancelAction">Opción elegida al cancelar</param>
        /// <param name="itemClickedAction">Acción que se ejecuta al seleccionar un elemento</param>
        /// <param name="options">Listado de lo que se puede elegir</param>
        public async Task<DialogReferenceType<string>> DisplayActionSheet(
            string title,
            string cancelButtonText,
            Action cancelAction,
            Action<string> itemClickedAction,
            params string[] options)
        {
            // The item, cancel and dismiss callbacks clear this flag to end the polling loop
            // below.
            var isRunning = true;
            var taskResult = string.Empty;
             DialogReferenceType<string> res = null;

            // The hardware back button is disabled before the dialog appears. Together with
            // SetCancelable(false), this leaves the items, the cancel button or the reference's
            // dismiss callback as the only ways to end the wait.
            DisableBackButton(true);
            var context = Xamarin.Forms.Forms.Context;
            var builder = new AlertDialog.Builder(context);
            builder.SetTitle(title).SetCancelable(false);
            // acción del menú
            builder.SetItems(options, new EventHandler<DialogClickEventArgs>((sender, args) =>
            {
                taskResult = options[args.Which];

                // acción
                itemClickedAction?.Invoke(taskResult);

                isRunning = false;

                // The handlers capture res, which is assigned only after the builder is
                // configured, so they check it before use.
                if (res != null)
                {
                    res.DialogResult = taskResult;
                    DialogReference.DialogDismissedByUser(res);
                }
            }));
            // botón para cancelar
            builder.SetPositiveButton(cancelButtonText, new EventHandler<DialogClickEventArgs>((ss, ee) =>
            {
                // On cancel, the button text becomes the local result, but res.DialogResult is not
                // updated. It keeps the value passed at construction.
                taskResult = cancelButtonText;
                isRunning = false;
                cancelAction?.Invoke();

                if (res != null)
                {
                    DialogReference.DialogDismissedByUser(res);
                }
            }));
            // se crea el dialog y se prepara la referencia.
            var dialog = builder.Create();
            // taskResult is still the empty string here, so the reference starts with an empty
            // DialogResult. Dismissing through it resets the result and stops the wait.
            res = new DialogReferenceType<string>(dialog, dialogObject =>
            {
                taskResult = string.Empty;
                isRunning = false;
                ((AlertDialog)dialogObject).Dismiss();
            }, taskResult);

            dialog.Show();

            // Polls every 100 ms off the UI thread until a handler clears isRunning. The awaited
            // string is discarded; callers read the outcome from res.
            await Task.Run(async () =>
            {
                while (isRunning)
                {
                    await Task.Delay(100);
                }
                return taskResult;
            });
            return res;
        }

        public void DisableBackButton(bool disable)
        {
            var service = Xamarin.Forms.DependencyService.Get<IHardwareService>();
            service.DisableBackButton(disable);
        }
    }
}
