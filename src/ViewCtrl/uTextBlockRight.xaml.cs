/*
 * User control that copies its Text and CycleText values into the tb and cycleTb text blocks
 * whenever they are set. Setting TypeValue to 0 paints gIcon with the cycle icon bitmap, and any
 * other value leaves the icon background unchanged.
 */
using System.Windows.Controls;

namespace LorroRix.ViewCtrl;

public partial class uTextBlockRight : UserControl
{
	private string text;
	private string cycleText;
	private int typeValue;
	public uTextBlockRight()
	{
		InitializeComponent();
	}

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
			tb.Text = text;
		}
	}

	public string CycleText
	{
		get
		{
			return cycleText;
		}
		set
		{
			cycleText = value;
			cycleTb.Text = cycleText;
		}
	}

	public int TypeValue
	{
		get
		{
			return typeValue;
		}
		set
		{
			typeValue = value;
			if (value == 0)
			{
				((Panel)gIcon).Background = CState.CvtBmpToBsh(Properties.Resources.icon_cycle);
			}
		}
	}
}
