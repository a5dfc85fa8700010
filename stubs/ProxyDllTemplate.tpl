// Stands in for the CAD host's proxy template: each call prints its name and the filled-in placeholders.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		const string Filled = "%SubassemblyClassName_Proxy% (%XamlFileName_Proxy%.xaml, %Version_Proxy%)";

		public void Draw()
		{
			Console.WriteLine("Draw " + Filled);
		}

		public void GetLogicalNames()
		{
			Console.WriteLine("GetLogicalNames " + Filled);
		}

		public void GetInputParameters()
		{
			Console.WriteLine("GetInputParameters " + Filled);
		}

		public void GetOutputParameters()
		{
			Console.WriteLine("GetOutputParameters " + Filled);
		}
	}
}
