/*
 * Builds, caches and loads a proxy assembly, then forwards four parameterless calls to it by
 * reflection. The static constructor decides whether the proxy DLL beside the executing assembly
 * must be compiled from a text template in the host executable's folder. If so, it compiles the
 * DLL, and in either case it loads the DLL, looks up four methods and creates one proxy instance.
 * The four public methods each invoke one stored MethodInfo on that single shared instance. The
 * runtime runs the static constructor before any instance exists, so they always see its result.
 */
namespace Subassembly
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.CodeDom;
    using System.CodeDom.Compiler;

    internal class CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020
    {
        /// <summary>
        /// The one proxy object shared by every instance of this class; all four forwarding methods
        /// invoke on it.
        /// </summary>
        private static object _subassemblyProxy;
        private static MethodInfo _DrawMethod;
        private static MethodInfo _GetLogicalNamesMethod;
        private static MethodInfo _GetInputParametersMethod;
        private static MethodInfo _GetOutputParametersMethod;

        static CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;
            // The compiled proxy is stored next to this assembly, while the template is read from
            // the host application's executable folder.
            string assemblyLocation = Path.GetDirectoryName(
               Assembly.GetExecutingAssembly().Location);
            string DLLFile = Path.Combine(assemblyLocation,
                "cc7531b8fc0847f8a59e978e55130d45_Proxy.dll");
            string TemplateFile = Path.Combine(
                Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath),
                "ProxyDllTemplate.tpl");
            bool needRecompile = false;
            // Recompile when the DLL is absent, or when the template exists and was written after
            // the DLL. For example, a template saved after the DLL was built makes dllTime <
            // templateTime true. If the DLL exists but the template does not, the existing DLL is
            // kept.
            if (!File.Exists(DLLFile)) needRecompile = true;
            else if (File.Exists(TemplateFile))
            {
                DateTime templateTime = File.GetLastWriteTime(TemplateFile);
                DateTime dllTime = File.GetLastWriteTime(DLLFile);
                if (dllTime < templateTime) needRecompile = true;
            }
            if (needRecompile)
            {
                string codes = File.ReadAllText(TemplateFile);
                // Fill the template placeholders with this class name, a file name and a version
                // so that the compiled type carries the name InitializeMethods looks up.
                codes = codes.Replace("%SubassemblyClassName_Proxy%", "CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020");
                codes = codes.Replace("%XamlFileName_Proxy%", "cc7531b8fc0847f8a59e978e55130d45");
                codes = codes.Replace("%Version_Proxy%", "13.0.613.0");
                string winformLibrary = "System.Windows.Forms.dll";
                string microsoftCSharpLibrary = "Microsoft.CSharp.dll";
                string systemLibrary = "System.dll";
                string[] referencedAssemblies = new string[] { winformLibrary,
                       microsoftCSharpLibrary, systemLibrary};
                // Remove the old DLL before the compiler writes the new one to the same path.
                if (File.Exists(DLLFile)) File.Delete(DLLFile);
                CompileCodes(codes, referencedAssemblies, DLLFile);
            }
            InitializeMethods(DLLFile);
        }

        private static void InitializeMethods(string dllFile)
        {
            try
            {
                Assembly subassemblyAssembly = Assembly.LoadFrom(dllFile);
                // Passing true makes GetType throw when the type is not found instead of returning
                // null.
                Type subassemblyType = subassemblyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020", true);
                _DrawMethod = subassemblyType.GetMethod("Draw");
                _GetLogicalNamesMethod = subassemblyType.GetMethod("GetLogicalNames");
                _GetInputParametersMethod = subassemblyType.GetMethod("GetInputParameters");
                _GetOutputParametersMethod = subassemblyType.GetMethod("GetOutputParameters");
                // The instance is created only after all four method lookups have run.
                _subassemblyProxy = Activator.CreateInstance(subassemblyType);
            }
            catch (Exception)
            {
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // The third argument requests debug information; with GenerateExecutable false the
            // output is a library written to outputDLLPath.
            CompilerParameters parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            parameters.GenerateExecutable = false;
            using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, new string[] { sourceCodes });
                // Compile errors are raised as an ApplicationException carrying the error
                // collection's text; thrown from the static constructor, it reaches callers
                // wrapped in a TypeInitializationException.
                if (results.Errors.HasErrors)
                {
                    throw new ApplicationException("Failed to compile assembly from source!"
                           + results.Errors.ToString());
                }
            }
        }

        public void Draw()
        {
            // Invokes on the shared proxy with no arguments and discards any return value; the
            // other three methods work the same way.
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
