/*
 * Runs the stub host as its own mono process in a fresh temp folder, then checks the exit code,
 * the printed lines and whether the proxy DLL exists. The constructor copies in the host, the
 * subassembly and the template. Each test calls Run one or more times, editing the template or its
 * timestamp in between to decide whether the proxy is rebuilt.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
	public class SubassemblyTests
	{
		/// <summary>
		/// Text each forwarded call prints after its method name.
		/// </summary>
		const string Filled = " RStO12_Tafel_2_Zeile_2_V2020 (1671793183e7477cbb8df84201f79d3b.xaml, 13.0.613.0)";

		readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		string ProxyDll => Path.Combine(_folder, "1671793183e7477cbb8df84201f79d3b_Proxy.dll");

		string Template => Path.Combine(_folder, "ProxyDllTemplate.tpl");

		// Lays the host's build into a new folder, without a proxy DLL.
		public SubassemblyTests()
		{
			// Climbs from the test output folder to the repository root, so it needs the stubs'
			// Debug net48 build.
			var build = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "bin", "Debug", "net48");
			Directory.CreateDirectory(_folder);
			foreach (var name in new[] { "Host.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
				File.Copy(Path.Combine(build, name), Path.Combine(_folder, name));
		}

		// Each run is a new process, so the class's static constructor runs again.
		(int Code, string Output, string Errors) Run()
		{
			var start = new ProcessStartInfo("mono", "Host.exe") { WorkingDirectory = _folder, RedirectStandardOutput = true, RedirectStandardError = true };
			using (var process = Process.Start(start))
			{
				// Reading stderr asynchronously while reading stdout keeps either pipe from
				// filling and stalling the host.
				var errors = process.StandardError.ReadToEndAsync();
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, output, errors.Result);
			}
		}

		[Fact]
		public void FirstUseCompilesTheProxyAndForwardsTheFourCalls()
		{
			var (code, output, _) = Run();

			Assert.Equal(0, code);
			// The last element is empty because the output ends with a newline.
			Assert.Equal(new[] { "GetLogicalNames" + Filled, "GetInputParameters" + Filled, "GetOutputParameters" + Filled, "Draw" + Filled, "" }, output.Split('\n'));
			Assert.True(File.Exists(ProxyDll));
		}

		[Fact]
		public void ProxyIsCompiledAgainOnlyWhenTheTemplateIsNewer()
		{
			Run();
			// Makes a rebuilt proxy print Redraw, which shows which proxy ran.
			File.WriteAllText(Template, File.ReadAllText(Template).Replace("\"Draw ", "\"Redraw "));

			// Equal timestamps do not count as newer, so the old proxy stays.
			File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDll));
			Assert.DoesNotContain("Redraw", Run().Output);

			File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDll).AddSeconds(10));
			Assert.Contains("Redraw" + Filled, Run().Output);

			// Without the template the existing proxy is still loaded.
			File.Delete(Template);
			Assert.Contains("Redraw" + Filled, Run().Output);
		}

		[Fact]
		public void TemplateThatDoesNotCompileFailsAndLeavesNoProxy()
		{
			Run();
			File.WriteAllText(Template, "not C#");
			File.SetLastWriteTime(Template, File.GetLastWriteTime(ProxyDll).AddSeconds(10));

			var (code, _, errors) = Run();

			Assert.NotEqual(0, code);
			Assert.Contains("Failed to compile assembly from source!", errors);
			Assert.False(File.Exists(ProxyDll));
		}
	}
}
