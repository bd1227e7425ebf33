// Stand-in for Prism (Prism.Core): DelegateCommand and DelegateCommand<T>, ICommands that run a
// delegate; ObservesCanExecute ties CanExecute to a bool property of a view model and raises
// CanExecuteChanged whenever that property changes.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CanExecuteChanged each time the owner of the property in the expression
        /// (a view model) reports that property changed.
        /// </summary>
        protected void OsservaProprieta(LambdaExpression espressione)
        {
            var membro = (MemberExpression)espressione.Body;
            var proprietario = (INotifyPropertyChanged)Expression.Lambda(membro.Expression).Compile().DynamicInvoke();
            proprietario.PropertyChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == membro.Member.Name)
                    RaiseCanExecuteChanged();
            };
        }

        bool ICommand.CanExecute(object parameter) => PuoEseguire(parameter);

        void ICommand.Execute(object parameter) => Esegui(parameter);

        protected abstract bool PuoEseguire(object parameter);

        protected abstract void Esegui(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public void Execute()
        {
            executeMethod();
        }

        public bool CanExecute()
        {
            return canExecuteMethod();
        }

        /// <summary>
        /// From now on CanExecute is the value of the observed property (it replaces the delegate
        /// given to the constructor).
        /// </summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            canExecuteMethod = canExecuteExpression.Compile();
            OsservaProprieta(canExecuteExpression);
            return this;
        }

        protected override bool PuoEseguire(object parameter) => CanExecute();

        protected override void Esegui(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod)
        {
            this.executeMethod = executeMethod;
        }

        public void Execute(T parameter)
        {
            executeMethod(parameter);
        }

        protected override bool PuoEseguire(object parameter) => true;

        protected override void Esegui(object parameter) => Execute((T)parameter);
    }
}
