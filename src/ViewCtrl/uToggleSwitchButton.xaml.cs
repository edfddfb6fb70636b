/*
 * Toggle switch control: a left press on the ellipse flips SwichValue unless IsReadonly is set.
 * SwichValue drives the knob alignment and border colour, and each change is announced through
 * PropertyChanged so bindings can follow. The routed SwichChanged event bubbles after every press,
 * read-only or not, so handlers should read SwichValue themselves.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorroRix.ViewCtrl;

public partial class uToggleSwitchButton : UserControl, INotifyPropertyChanged
{
	private bool _IsReadonly;

	private string _BorderBackground = "#999999";

	private bool _swichValue;

	private HorizontalAlignment _EllipseHorizontalAlignment;

	/// <summary>
	/// Bubbling event raised from the press handler with this control as its source and no old or
	/// new value attached.
	/// </summary>
	public static readonly RoutedEvent SwichChangedEvent = EventManager.RegisterRoutedEvent("SwichChangedEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

	public bool IsReadonly
	{
		get
		{
			return _IsReadonly;
		}
		set
		{
			_IsReadonly = value;
		}
	}

	public bool SwichValue
	{
		get
		{
			return _swichValue;
		}
		set
		{
			// Setting the value also sets the alignment and colour so both stay in step with it,
			// and each of those raises its own notification only when it actually changes.
			_swichValue = value;
			if (_swichValue)
			{
				EllipseHorizontalAlignment = HorizontalAlignment.Right;
				BorderBackground = "#FFFF8808";
			}
			else
			{
				EllipseHorizontalAlignment = HorizontalAlignment.Left;
				BorderBackground = "#999999";
			}
			RaisePropertyChanged("SwichValue");
		}
	}

	public string BorderBackground
	{
		get
		{
			// While the switch is on, the getter forces the orange colour over the stored field,
			// so setting another colour only shows while it is off.
			if (SwichValue)
			{
				_BorderBackground = "#FFFF8808";
				return _BorderBackground;
			}
			return _BorderBackground;
		}
		set
		{
			if (_BorderBackground != value)
			{
				_BorderBackground = value;
				RaisePropertyChanged("BorderBackground");
			}
		}
	}

	public HorizontalAlignment EllipseHorizontalAlignment
	{
		get
		{
			if (SwichValue)
			{
				_EllipseHorizontalAlignment = HorizontalAlignment.Right;
				return _EllipseHorizontalAlignment;
			}
			return _EllipseHorizontalAlignment;
		}
		set
		{
			if (_EllipseHorizontalAlignment != value)
			{
				_EllipseHorizontalAlignment = value;
				RaisePropertyChanged("EllipseHorizontalAlignment");
			}
		}
	}

	public event RoutedEventHandler SwichChanged
	{
		add
		{
			AddHandler(SwichChangedEvent, value);
		}
		remove
		{
			RemoveHandler(SwichChangedEvent, value);
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public uToggleSwitchButton()
	{
		InitializeComponent();
	}

	private void EllipseOne_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!IsReadonly)
		{
			// The knob's current side decides the new state: Left turns the switch on and moves
			// the knob Right, and Right turns it off and moves it Left.
			if (EllipseHorizontalAlignment == HorizontalAlignment.Left)
			{
				SwichValue = true;
				EllipseHorizontalAlignment = HorizontalAlignment.Right;
				BorderBackground = "#FFFF8808";
			}
			else
			{
				SwichValue = false;
				EllipseHorizontalAlignment = HorizontalAlignment.Left;
				BorderBackground = "#999999";
			}
		}
		RoutedEventArgs routedEventArgs = new RoutedEventArgs(SwichChangedEvent, this);
		RaiseEvent(routedEventArgs);
	}

	public void RaisePropertyChanged(string propertyName)
	{
		// Nothing is raised when no handler has subscribed.
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
