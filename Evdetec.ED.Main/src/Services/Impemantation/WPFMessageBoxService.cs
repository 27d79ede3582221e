/*
 * Shows dialogs, warnings and tray balloon tips by sending each request to the main dispatcher
 * through InvokeHelper, then displaying it with WPFMessageBox or the main window's tray icon. The
 * public methods only choose a caption, an icon or a button set and pass them to the three *Async
 * helpers. Each helper wraps a matching synchronous Show* helper in a dispatcher action. The
 * Convert* methods translate the custom icon, button and result enums to and from the WPF
 * MessageBox types. The _isMessageBoxShown flag is the only state the methods read and write
 * across calls.
 */
using System;
using System.Windows;
using Evdetec.ED.Main.Helpers;
using Evdetec.ED.Main.Localization.Cryptography;
using Evdetec.ED.Main.Localization.Tray;
using Evdetec.ED.Main.Services.Contracts;
using Evdetec.ED.Main.Views;
using Evdetec.UIShared;
using MessageBoxUtils;

namespace Evdetec.ED.Main.Services.Impemantation {
   public class WPFMessageBoxService : IMessageBoxService {
      /// <summary>
      /// True only while ShowMessage runs inside ShowMessageAsync. During that time a repeat of the
      /// missing-hardware-key message is dropped.
      /// </summary>
      private bool _isMessageBoxShown;
      private IUIVisualizerService _visualizerService;

      public void ShowError(string message) {
         ShowMessageAsync(message, MessageTranslator.Instance.GetMessage(LocalizableMessage.ErrorTitle), CustomDialogIcons.Error);
      }

      public void ShowInfoWindow(string message) {
         ShowMessageAsync(message, TrayStrings.GoCryptInformationTitle, CustomDialogIcons.Information);
      }

      /// <summary>
      /// Both Information overloads show a tray balloon tip rather than a message box, so they
      /// produce no user answer.
      /// </summary>
      public void ShowInformation(string message) {
         ShowTooltipAsync(message, TrayStrings.GoCryptInformationBaloonTitle);
      }

      public void ShowInformation(string message, string caption) {
         ShowTooltipAsync(message, caption);
      }

      /// <summary>
      /// The question methods return the pressed button as a CustomDialogResults value. Overloads
      /// without a caption use the localized confirm title.
      /// </summary>
      public CustomDialogResults ShowOkCancel(string message, CustomDialogIcons icon) {
         return ShowQuestionWithButtonAsync(message, MessageTranslator.Instance.GetMessage(LocalizableMessage.ConfirmTitle), CustomDialogButtons.OkCancel, icon);
      }

      public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon) {
         return ShowQuestionWithButtonAsync(message, caption, CustomDialogButtons.OkCancel, icon);
      }

      public void ShowWarning(string message) {
         ShowMessageAsync(message, TrayStrings.GoCryptWarningTitle, CustomDialogIcons.Warning);
      }

      public void ShowWarning(string message, string caption) {
         ShowMessageAsync(message, caption, CustomDialogIcons.Warning);
      }

      public CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon) {
         return ShowQuestionWithButtonAsync(message, MessageTranslator.Instance.GetMessage(LocalizableMessage.ConfirmTitle), CustomDialogButtons.YesNo, icon);
      }

      public CustomDialogResults ShowYesNoCancel(string message, CustomDialogIcons icon) {
         return ShowQuestionWithButtonAsync(message, MessageTranslator.Instance.GetMessage(LocalizableMessage.ConfirmTitle), CustomDialogButtons.YesNoCancel, icon);
      }

      /// <summary>
      /// Shows nothing when the application's main window is not a MainWindow, because the
      /// null-conditional call is then skipped.
      /// </summary>
      private static void ShowTooltip(string message, string caption) {
         var mainWindow = Application.Current.MainWindow as MainWindow;
         mainWindow?.TaskbarIcon.ShowBalloonTip(0, caption, message, System.Windows.Forms.ToolTipIcon.Info);
      }

      /// <summary>
      /// Error maps to Hand and Information to Asterisk. Warning and Exclamation share the
      /// exclamation image. Any value not listed gets MessageBoxImage.None.
      /// </summary>
      private MessageBoxImage ConvertIcon(CustomDialogIcons icon) {
         switch (icon) {
            case CustomDialogIcons.Error:
               return MessageBoxImage.Hand;
            case CustomDialogIcons.Question:
               return MessageBoxImage.Question;
            case CustomDialogIcons.Information:
               return MessageBoxImage.Asterisk;
            case CustomDialogIcons.Warning:
               return MessageBoxImage.Exclamation;
            case CustomDialogIcons.Exclamation:
               return MessageBoxImage.Exclamation;
         }
         return MessageBoxImage.None;
      }

      /// <summary>
      /// Results other than OK, Cancel, Yes and No, including None, map to
      /// CustomDialogResults.None.
      /// </summary>
      private CustomDialogResults ConvertToCustomResult(MessageBoxResult result) {
         switch (result) {
            case MessageBoxResult.OK:
               return CustomDialogResults.Ok;
            case MessageBoxResult.Cancel:
               return CustomDialogResults.Cancel;
            case MessageBoxResult.Yes:
               return CustomDialogResults.Yes;
            case MessageBoxResult.No:
               return CustomDialogResults.No;
            default:
               return CustomDialogResults.None;
         }
      }

      /// <summary>
      /// An unknown button set falls back to a single OK button, so the box can always be
      /// dismissed.
      /// </summary>
      private MessageBoxButton ConvertToMessageBoxButton(CustomDialogButtons buttons) {
         switch (buttons) {
            case CustomDialogButtons.Ok:
               return MessageBoxButton.OK;
            case CustomDialogButtons.OkCancel:
               return MessageBoxButton.OKCancel;
            case CustomDialogButtons.YesNo:
               return MessageBoxButton.YesNo;
            case CustomDialogButtons.YesNoCancel:
               return MessageBoxButton.YesNoCancel;
            default:
               return MessageBoxButton.OK;
         }
      }

      /// <summary>
      /// Always shows an OK-only box. Only the icon comes from the caller.
      /// </summary>
      private void ShowMessage(string message, string caption, CustomDialogIcons icon) {
         WPFMessageBox.Show(message, caption, MessageBoxButton.OK, ConvertIcon(icon));
      }

      /// <summary>
      /// The check, the flag updates and the display all run in one action on the main dispatcher,
      /// so the flag is only touched there.
      /// </summary>
      private void ShowMessageAsync(string message, string caption, CustomDialogIcons icon) {
         InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), new Action(() => {
            // Only the missing-hardware-key message is suppressed, and only while another box from
            // this method is still open. Every other message is shown even if a box is already up.
            if (message == CryptographyStrings.NoHardwareKeyInDatabase && _isMessageBoxShown) {
               return;
            }
            _isMessageBoxShown = true;
            ShowMessage(message, caption, icon);
            _isMessageBoxShown = false;
         }));
      }

      /// <summary>
      /// Synchronous core of the question dialogs. It converts the buttons and icon, shows the box
      /// and maps the pressed button back.
      /// </summary>
      private CustomDialogResults ShowQuestionWithButton(string message, string caption, CustomDialogButtons buttons, CustomDialogIcons icon) {
         var button = ConvertToMessageBoxButton(buttons);
         var image = ConvertIcon(icon);

         var result = WPFMessageBox.Show(message, caption, button, image);
         return ConvertToCustomResult(result);
      }

      /// <summary>
      /// The captured local is how the answer leaves the lambda. If the action has not completed by
      /// the time Invoke returns, the caller gets CustomDialogResults.None.
      /// </summary>
      private CustomDialogResults ShowQuestionWithButtonAsync(string message, string caption, CustomDialogButtons buttons, CustomDialogIcons icon) {
         var result = CustomDialogResults.None;
         InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), new Action(() => { result = ShowQuestionWithButton(message, caption, buttons, icon); }));
         return result;
      }

      /// <summary>
      /// Balloon tips go through the main dispatcher as well, because they use the main window's
      /// tray icon.
      /// </summary>
      private void ShowTooltipAsync(string message, string caption) {
         InvokeHelper.Invoke(DispatcherFactory.Instance.GetMainDispatcher(), new Action(() => { ShowTooltip(message, caption); }));
      }
   }
}
