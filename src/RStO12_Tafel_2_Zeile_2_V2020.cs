/*
 * Builds, caches and loads a proxy assembly on first use of the class, then forwards four
 * parameterless calls to one instance inside it. The static constructor compiles the proxy from a
 * template in the host's folder when the DLL beside this assembly is absent or older than the
 * template. Before compiling, it fills the template's placeholders for class name, file name and
 * version. InitializeMethods then loads the DLL, resolves the type by name, caches the MethodInfo
 * objects and creates the instance that every wrapper method invokes.
 */
using System;
using System.CodeDom.Compiler;
using System.Reflection;
using Microsoft.CSharp;
using System.Windows.Forms;
using System.IO;

namespace Subassembly
{
	internal class RStO12_Tafel_2_Zeile_2_V2020
	{
		#region Private Static Methods
		/// <summary>
		/// Target of all reflected calls, shared by every wrapper instance; it stays null until
		/// InitializeMethods succeeds.
		/// </summary>
		static object _subassemblyProxy = null;
		static MethodInfo _DrawMethod = null;
		static MethodInfo _GetLogicalNamesMethod = null;
		static MethodInfo _GetInputParametersMethod = null;
		static MethodInfo _GetOutputParametersMethod = null;
		static RStO12_Tafel_2_Zeile_2_V2020()
		{
			var assemblyFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			var proxyDllFile = Path.Combine(assemblyFolder, "1671793183e7477cbb8df84201f79d3b_Proxy.dll");
			var hostFolder = Path.GetDirectoryName(Application.ExecutablePath);
			var templateFile = Path.Combine(hostFolder, "ProxyDllTemplate.tpl");
			bool mustCompileProxyDllFile = false;

			if (!File.Exists(proxyDllFile))
			{
				// With neither the DLL nor the template present, nothing can be built or loaded,
				// so every cached member stays null.
				if (!File.Exists(templateFile))
					return;
				mustCompileProxyDllFile = true;
			}
			else if (File.Exists(templateFile))
			{
				// Check the time stamp of the file.
				DateTime timeStampProxyDllFile = File.GetLastWriteTime(proxyDllFile);
				DateTime timeStampTemplateFile = File.GetLastWriteTime(templateFile);
				// A strictly newer template forces a rebuild; equal timestamps keep the existing
				// DLL.
				if (timeStampProxyDllFile < timeStampTemplateFile)
				{
					mustCompileProxyDllFile = true;
				}
			}

			if (mustCompileProxyDllFile)
			{
				var sourceCodeTemplate = File.ReadAllText(templateFile);
				var sourceCodes = sourceCodeTemplate.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_2_Zeile_2_V2020");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "1671793183e7477cbb8df84201f79d3b");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.613.0");
				// Add reference assemblies here
				string[] referenceAssemblies = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };

				if (File.Exists(proxyDllFile))
					File.Delete(proxyDllFile);

				CompileCodes(sourceCodes, referenceAssemblies, proxyDllFile);
			}

			InitializeMethods(proxyDllFile);
		}

		static void InitializeMethods(string dllFile)
		{
			try
			{
				var assembly = Assembly.LoadFrom(dllFile);
				// Passing true makes GetType throw if the type is absent, and the catch below then
				// leaves the remaining fields unset.
				Type type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_2_Zeile_2_V2020", true);
				_DrawMethod = type.GetMethod("Draw");
				_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = type.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
				_subassemblyProxy = Activator.CreateInstance(type);
			}
			catch (Exception)
			{
			}
		}

		static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument requests debug information, and GenerateExecutable set to false
			// yields a library.
			CompilerParameters parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
			parameters.GenerateExecutable = false;
			using (CSharpCodeProvider codeProvider = new CSharpCodeProvider())
			{
				CompilerResults results = codeProvider.CompileAssemblyFromSource(parameters, sourceCodes);
				if (results.Errors.HasErrors)
				{
					var errors = new System.Text.StringBuilder();
					foreach (CompilerError error in results.Errors)
						errors.AppendLine(error.ToString());
					// This throws from inside the static constructor, so callers see it wrapped in
					// a TypeInitializationException.
					throw new ApplicationException("Failed to compile assembly from source!" + errors.ToString());
				}
			}
		}

		#endregion Private Static Methods

		public void Draw()
		{
			// Calls with no arguments and discards any return value.
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetLogicalNames()
		{
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}

		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
	}
}
