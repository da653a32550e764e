// Stand-in for Autodesk Civil 3D, the host that loads the subassembly; not Autodesk's code.
// It finds the class by name, as Civil 3D finds a subassembly by its macro name, and makes its four calls.
namespace Civil3D
{
    using System;
    using System.Reflection;

    internal static class Program
    {
        private static void Main()
        {
            Type subassemblyType = Assembly.Load("Subassembly").GetType(
                "Subassembly.CH_DE_Randstein_mit_Schalenstein_wasserfuehrend_fuer_Zufahrt_V2020", true);
            object subassembly = Activator.CreateInstance(subassemblyType, true);
            foreach (string call in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
            {
                subassemblyType.GetMethod(call).Invoke(subassembly, null);
            }
        }
    }
}
