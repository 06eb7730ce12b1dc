/*
 * Lists every entity of the country file, sorted by name, and marks those whose name appears as a
 * worked country in the loaded log. The worked names are gathered once, when the form is made, so
 * the marks and the count in the title stay as they were when it opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The entities of the country file; the ones in the log are checked and bold.
    /// </summary>
    public class frmCountryList : Form
    {
        public frmCountryList()
        {
            Name = "frmCountryList";
            ClientSize = new Size(560, 520);
            StartPosition = FormStartPosition.CenterScreen;
            // The entities must be loaded before they are read below.
            CountryList.EnsureLoaded();
            HashSet<string> worked;
            lock (QSOList.QSOlist)
                worked = new HashSet<string>(QSOList.QSOlist.Select(r => r.fldCountryWorked), StringComparer.OrdinalIgnoreCase);
            ListView list = new ListView { Name = "lvCountries", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, CheckBoxes = true };
            foreach (var column in new[] { "Entity:220", "Prefix:60", "Cont:50", "CQ:40", "ITU:40", "Worked:70" })
                list.Columns.Add(column.Split(':')[0], int.Parse(column.Split(':')[1]));
            foreach (CountryEntity e in CountryList.Entities.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase))
            {
                bool done = worked.Contains(e.Name);
                ListViewItem item = new ListViewItem(new[] { e.Name, e.Prefix, e.Continent, e.CQZone.ToString(), e.ITUZone.ToString(), done ? "Worked" : "" }) { Checked = done };
                if (done)
                    item.Font = new Font(list.Font, FontStyle.Bold);
                list.Items.Add(item);
            }
            // The marks show the log; clicking a box does not change it.
            list.ItemCheck += (s, e) => e.NewValue = e.CurrentValue;
            Controls.Add(list);
            // Log countries missing from the country file are not counted, so the first number
            // never exceeds the second.
            Text = "Country List  -  " + CountryList.Entities.Count(e => worked.Contains(e.Name)) + " of " + CountryList.Entities.Count + " worked";
        }
    }
}
