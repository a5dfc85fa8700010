// Stands in for the CAD host: loads the subassembly by its class name and makes the host's four calls.
using System;
using System.Reflection;

namespace Host
{
	static class Program
	{
		static void Main()
		{
			var type = Assembly.Load("Subassembly").GetType("Subassembly.RStO12_Tafel_2_Zeile_2_V2020", true);
			var subassembly = Activator.CreateInstance(type, true);
			foreach (var name in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
				type.GetMethod(name).Invoke(subassembly, null);
		}
	}
}
