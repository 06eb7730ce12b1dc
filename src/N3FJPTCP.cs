using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class N3FJPTCP
    {
        public static void Initialize(Form form, List<Control> controls, Label dialogue, RigInterface rig)
        {
        }

        public static void Open()
        {
        }

        public static void Close()
        {
        }

        public static void UpdateAllTextboxChanges(object sender, EventArgs e)
        {
        }
    }
}
