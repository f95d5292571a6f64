// Stand-in for Prism (not served here): Prism.Commands (DelegateCommand, DelegateCommand<T>).
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Prism.Common;

namespace Prism.Commands;

public abstract class DelegateCommandBase : ICommand
{
    private readonly SynchronizationContext _context = SynchronizationContext.Current;
    private readonly Action<object> _execute;
    private readonly Func<object, bool> _canExecute;

    protected DelegateCommandBase(Action<object> execute, Func<object, bool> canExecute)
    {
        _execute = execute;
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => _canExecute(parameter);

    public void Execute(object parameter) => _execute(parameter);

    public void RaiseCanExecuteChanged()
    {
        if (_context != null && _context != SynchronizationContext.Current) _context.Post(_ => Raise(), null);
        else Raise();
    }

    private void Raise() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    // () => Property: listen to the owner's PropertyChanged for that name.
    protected void Observe(LambdaExpression propertyExpression)
    {
        var member = propertyExpression.Body as MemberExpression
                     ?? throw new ArgumentException("Expected () => Property.", nameof(propertyExpression));
        // Read once, unlike Prism, which follows a () => A.B chain when A is replaced.
        var owner = member.Expression is ConstantExpression c ? c.Value : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
        ((INotifyPropertyChanged)owner).PropertyChanged += (_, e) =>
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member.Member.Name) RaiseCanExecuteChanged();
        };
    }
}

public class DelegateCommand : DelegateCommandBase
{
    public DelegateCommand(Action execute) : this(execute, null) { }

    public DelegateCommand(Action execute, Func<bool> canExecute) : base(_ => execute(), _ => canExecute?.Invoke() ?? true) =>
        ArgumentNullException.ThrowIfNull(execute);

    public DelegateCommand ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        Observe(propertyExpression);
        return this;
    }
}

public class DelegateCommand<T> : DelegateCommandBase
{
    public DelegateCommand(Action<T> execute) : this(execute, null) { }

    /// <summary>
    /// Prism casts the parameter directly to T and rejects a non-nullable value-type T here; this
    /// stub converts, so "5" reaches a DelegateCommand&lt;int&gt; as 5.
    /// </summary>
    public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        : base(p => execute(ValueConverter.Convert<T>(p)), p => canExecute?.Invoke(ValueConverter.Convert<T>(p)) ?? true) =>
        ArgumentNullException.ThrowIfNull(execute);

    public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
    {
        Observe(propertyExpression);
        return this;
    }
}
