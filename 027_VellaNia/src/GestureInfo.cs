using System.Windows;
using System.Windows.Controls;
using DraveZo;

namespace VellaNia
{
	/// <summary>
	/// Result of a recognised gesture: its type and its timestamped start and end samples.
	/// </summary>
	internal class GestureInfo
	{
		internal GestureType GestureType {get;set;}
		internal TimePointData PtStart {get;set;}
		internal TimePointData PtEnd {get;set;}

	}
}
