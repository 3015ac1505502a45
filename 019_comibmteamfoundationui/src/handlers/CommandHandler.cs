using System;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui.handlers
{
    /// <summary>
    /// Binds a command to a subclass's execute and can-execute logic. Add Binding to the command
    /// bindings of the element (or menu item) that offers the command. A failure while executing
    /// is reported with ActionTitle and ErrorMessage.
    /// </summary>
    public abstract class CommandHandler
    {
        protected CommandHandler(DependencyObject parent, ICommand command)
        {
            ParentControl = parent;
            Command = command;
        }

        /// <summary>
        /// The element the command was offered in; the parent of the dialogs the handler shows.
        /// </summary>
        public DependencyObject ParentControl { get; protected set; }

        public ICommand Command { get; private set; }

        private CommandBinding binding;

        /// <summary>
        /// The binding of Command to this handler, made on first use.
        /// </summary>
        public CommandBinding Binding
        {
            get
            {
                if (binding == null)
                {
                    binding = new CommandBinding(Command, CmdExecuted, CmdCanExecute);
                }
                return binding;
            }
        }

        /// <summary>
        /// The name of the action, the title of its dialogs.
        /// </summary>
        public abstract string ActionTitle { get; }

        /// <summary>
        /// What the user is told when the action fails.
        /// </summary>
        protected abstract string ErrorMessage { get; }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                PerformExecute(sender, e);
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, ActionTitle + " failed: " + ex);
                ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, ex);
            }
        }

        /// <summary>
        /// Runs the command from code, as if it were invoked with the parameter as its sender,
        /// when it can execute. The event arguments handed on are null.
        /// </summary>
        public void ExecuteCommandExplicitly(object parameter)
        {
            try
            {
                if (EvaluateCanExecute(parameter, null))
                {
                    PerformExecute(parameter, null);
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, ActionTitle + " failed: " + ex);
                ExceptionHandler.Handle(ParentControl, ActionTitle, ErrorMessage, ex);
            }
        }

        /// <summary>
        /// A failing check disables the command rather than letting the exception out.
        /// </summary>
        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                e.CanExecute = EvaluateCanExecute(sender, e);
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, ActionTitle + " can-execute check failed: " + ex);
                e.CanExecute = false;
            }
        }

        protected abstract void PerformExecute(object sender, ExecutedRoutedEventArgs e);

        protected virtual bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            return true;
        }
    }
}
