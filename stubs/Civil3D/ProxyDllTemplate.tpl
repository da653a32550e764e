// Stand-in for Civil 3D's ProxyDllTemplate.tpl, the proxy source the subassembly compiles; not Autodesk's.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        private static void Say(string call)
        {
            System.Console.WriteLine(call + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }

        public void Draw() { Say("Draw"); }

        public void GetLogicalNames() { Say("GetLogicalNames"); }

        public void GetInputParameters() { Say("GetInputParameters"); }

        public void GetOutputParameters() { Say("GetOutputParameters"); }
    }
}
