/*
 * Provides MVVM building blocks for WPF. One is an ICommand backed by delegates; another is a
 * bindable base class that caches commands and stores property values in dictionaries keyed by the
 * calling member's name. The rest are observable value holders that raise PropertyChanged for
 * "Value" and a plain ValueChanged event, only when the stored value really changes. The numeric
 * holders clamp into a fixed range first. Commands are built on first request and reused, so a
 * property getter that calls GetCommand returns the same instance every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Input;

namespace ArcTraxEditor.Common.ModelBase
{
	/// <summary>
	/// Wraps an action and an optional predicate as an ICommand; without a predicate the command
	/// can always execute.
	/// </summary>
	internal class DelegateCommand : ICommand
	{
		Predicate<Object> pred;
		Action<Object> proc;

		public DelegateCommand(Action<Object> proc, Predicate<Object> pred = null)
		{
			this.pred = pred ?? DefaultPredicate;
			this.proc = proc;
		}

		public DelegateCommand(Action proc0, Func<bool> pred0 = null)
		{
			if (pred0 == null)
			{
				this.pred = DefaultPredicate;
			}
			else
			{
				// The parameterless delegates are adapted by lambdas that ignore the command
				// parameter.
				this.pred = (object o) => pred0();
			}
			this.proc = (Object o) => proc0();
		}

		private bool DefaultPredicate(Object o)
		{
			return true;
		}

		public bool CanExecute(Object param)
		{
			return pred(param);
		}

		public void Execute(Object param)
		{
			proc(param);
		}

		/// <summary>
		/// Drops both delegates so the command no longer holds what they capture; after this it
		/// must not be queried or executed.
		/// </summary>
		public void ClearAway()
		{
			pred = null;
			proc = null;
		}

		/// <summary>
		/// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute
		/// after input events on its own, and FireCanExecuteChanged triggers that re-query for all
		/// commands.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void FireCanExecuteChanged()
		{
			CommandManager.InvalidateRequerySuggested();
		}
	}

	public class CustomBindableBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		Dictionary<string, DelegateCommand> commands;
		Dictionary<string, object> backFields;

		protected void NotifyPropertyChanged([CallerMemberName] string propName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		protected void Notify([CallerMemberName] string propName = null)
		{
			NotifyPropertyChanged(propName);
		}

		/// <summary>
		/// Builds the command with makeProc only on first use of key; later calls under the same
		/// key get the first command, whatever delegates they pass.
		/// </summary>
		private ICommand GetCommandOrMakeNew(string key, Func<DelegateCommand> makeProc)
		{
			if (commands == null) commands = new Dictionary<string, DelegateCommand>();
			if (commands.ContainsKey(key)) return commands[key];
			commands[key] = makeProc();
			return commands[key];
		}

		public ICommand GetCommand(Action proc, [CallerMemberName] string propName = null)
		{
			return GetCommandOrMakeNew(propName, () => new DelegateCommand(proc));
		}

		public ICommand GetCommand(Action proc, Func<bool> pred, [CallerMemberName] string propName = null)
		{
			return GetCommandOrMakeNew(propName, () => new DelegateCommand(proc, pred));
		}

		public ICommand GetCommand(Action<Object> proc, [CallerMemberName] string propName = null)
		{
			return GetCommandOrMakeNew(propName, () => new DelegateCommand(proc));
		}

		/// <summary>
		/// Like the Action&lt;Object&gt; overload, but keyed by signame instead of the calling
		/// member's name.
		/// </summary>
		public ICommand GetCommand2(Action<Object> proc, string signame)
		{
			return GetCommandOrMakeNew(signame, () => new DelegateCommand(proc));
		}

		// auto props
		public T GetProp<T>([CallerMemberName] string propName = null)
		{
			// Reads the value SetProp stored under the calling property's name and returns
			// default(T) before the first SetProp; the cast throws if a value of another type was
			// stored under that name.
			if (backFields == null) backFields = new Dictionary<string, object>();
			if (backFields.ContainsKey(propName))
			{
				return (T)backFields[propName];
			}
			else
			{
				return default(T);
			}
		}

		/// <summary>
		/// Returns true and notifies when the value is stored for the first time or differs by
		/// Object.Equals. Setting 5 twice notifies once, and a first set to default(T) still
		/// notifies.
		/// </summary>
		public bool SetProp<T>(T value, [CallerMemberName] string propName = null)
		{
			if (backFields == null) backFields = new Dictionary<string, object>();
			if (backFields.ContainsKey(propName))
			{
				if (!Object.Equals(value, backFields[propName]))
				{
					// if changed
					backFields[propName] = value;
					NotifyPropertyChanged(propName);
					return true;
				}
			}
			else
			{
				// if new entry
				backFields[propName] = value;
				NotifyPropertyChanged(propName);
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Base for the value holders below: subclasses call NotifyValueChanged, and GetCommand caches
	/// one command per calling property.
	/// </summary>
	internal class ObservableBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		Dictionary<string, ICommand> commands;

		protected void NotifyPropertyChanged([CallerMemberName] string propName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
		}

		public event Action ValueChanged;

		/// <summary>
		/// Bindings on "Value" are told first, then ValueChanged listeners run.
		/// </summary>
		protected void NotifyValueChanged()
		{
			NotifyPropertyChanged("Value");
			ValueChanged?.Invoke();
		}

		/// <summary>
		/// Example: TurnOnCommand hands out the same DelegateCommand for the whole life of the
		/// object.
		/// </summary>
		public ICommand GetCommand(Action proc, [CallerMemberName] string propName = null)
		{
			if (commands == null) commands = new Dictionary<string, ICommand>();
			if (commands.ContainsKey(propName)) return commands[propName];
			commands[propName] = new DelegateCommand(proc);
			return commands[propName];
		}

	}

	internal class PBoolean : ObservableBase
	{
		private Boolean _value;
		public Boolean Value
		{
			get { return _value; }
			set
			{
				if (_value != value)
				{
					_value = value;
					NotifyValueChanged();
				}
			}
		}

		public ICommand TurnOnCommand => GetCommand(TurnOn);
		public ICommand TurnOffCommand => GetCommand(TurnOff);
		public ICommand ToggleValueCommand => GetCommand(ToggleValue);

		public void TurnOn()
		{
			Value = true;
		}

		public void TurnOff()
		{
			Value = false;
		}

		public void ToggleValue()
		{
			Value = !Value;
		}

		/// <summary>
		/// The field is written directly, so the initial value raises no change events.
		/// </summary>
		public PBoolean(Boolean val = false)
		{
			_value = val;
		}
	}

	internal class PObservable<T> : ObservableBase
	{
		T _value;
		public T Value
		{
			get { return _value; }
			set
			{
				// Object.Equals handles null on either side; setting null over null is no change.
				if (!Object.Equals(value, _value))
				{
					_value = value;
					NotifyValueChanged();
				}
			}
		}
		public PObservable(T val) { _value = val; }
	}

	internal class PString : PObservable<String>
	{
		public PString(String val = "") : base(val) { }
	}

	internal class PDouble : ObservableBase
	{
		protected double _value;

		private readonly double min;
		private readonly double max;

		public double Minimum { get => min; }
		public double Maximum { get => max; }

		public virtual double Value
		{
			get { return _value; }
			set
			{
				// Clamps before comparing, so out-of-range input settles at a bound. With min 0
				// and max 1, setting 1.5 stores 1, and setting 1.5 again raises nothing.
				var clamped = Math.Max(Minimum, Math.Min(value, Maximum));
				if (_value != clamped)
				{
					_value = clamped;
					NotifyValueChanged();
				}
			}
		}

		public PDouble(
				double val = 0.0,
				double min = Double.MinValue,
				double max = Double.MaxValue)
		{
			// The initial value is stored as given, without clamping.
			_value = val;
			this.min = min;
			this.max = max;
		}

	}

	internal class PInteger : ObservableBase
	{
		private Int32 _value;
		private readonly Int32 min;
		private readonly Int32 max;

		public Int32 Minimum { get => min; }
		public Int32 Maximum { get => max; }

		public Int32 Value
		{
			get { return _value; }
			set
			{
				// Same clamping as PDouble: with range 0..10, setting -3 stores 0.
				var clamped = Math.Max(Minimum, Math.Min(value, Maximum));
				if (_value != clamped)
				{
					_value = clamped;
					NotifyValueChanged();
				}
			}
		}

		public PInteger(
				Int32 val = 0,
				Int32 min = Int32.MinValue, 
				Int32 max = Int32.MaxValue)
		{
			_value = val;
			this.min = min;
			this.max = max;
		}

	}
}
