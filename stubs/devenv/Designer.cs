// Stand-in for the Visual Studio designer, the library's host. Its assembly is named devenv, so it
// runs as devenv.exe and the library's design-mode check holds. It puts BunifuFonts on a design
// surface the way a designer does, by type name, and runs the message loop.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace devenv
{
    public static class Designer
    {
        [STAThread]
        public static void Main()
        {
            Form surface = new Form { Text = "Design surface" };
            Container components = new Container();
            Type fonts = Type.GetType("Bunifu.Framework.BunifuFonts, WindowsFormsControlLibrary1", true);
            Activator.CreateInstance(fonts, components);
            Application.Run(surface);
        }
    }
}
