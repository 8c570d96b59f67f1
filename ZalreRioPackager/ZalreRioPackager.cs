/*
 * Registers a .wsp builder with the host and opens a WSP control at the bottom, whose textbox
 * supplies the package name. Build packages the text through Runner.CreatePackage, and BuildAndRun
 * builds and then loads the same file.
 */
using Shangri_la_Plugin;
using ZalreRio;
namespace ZalreRioPackager
{
    public class ZalreRioPackager:PluginBase
    {
        public override void Init()
        {
            Name = "ZalreRioPackager";
            Description = "ShangrilaでZalreRioパッケージ形式にパッケージングできるプラグインです";

            var builder = new WSPBuilder();
            Host.RegisterBuilder(builder);
            
                // Build reads the package name from this control, so it must be set before any
                // build runs.
                builder.wsp = new WSP();


                Host.OpenWindowControl(builder.wsp, OpenLocation.Bottom);
           



        }
    }
    public class WSPBuilder : BuilderBase
    {
        public WSP wsp;
        public WSPBuilder()
        {
            Name = "ZalreRioPackage";
            Extension = ".wsp";
        }

        public override bool Build(string text, string filename)
        {
            try
            {
                PackageInfo wspdata = new PackageInfo();

                wspdata.Name = wsp.textbox1.Text;

                Runner.CreatePackage(text, filename, wspdata, null, "", false, "");
            }catch
            {
                return false;
            }
            return true;
            
        }
        public override bool BuildAndRun(string text, string filename)
        {
            try
            {
                // Stops before loading when packaging failed.
                if (!Build(text, filename)) return false;

                Runner.LoadPackage(filename);
            }catch
            {
                return false;
            }
            return true;
            
        }
    }
}
