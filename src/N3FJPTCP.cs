using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The API server. Other programs connect over TCP and send one request per line (UTF-8, ended by
    /// a line feed); each request gets one reply line, and every change of an entry box, the band, the
    /// mode, the dialogue or the rig frequency is pushed as a CHANGED line as it happens:
    ///   SET name text  -> OK          GET name -> VALUE name text      FIELDS -> FIELDS name name …
    ///   LOG            -> LOGGED call, or ERROR and the dialogue's text
    ///   FREQ           -> FREQ mhz    FREQ mhz -> OK                   BYE    -> (closes)
    ///   anything wrong -> ERROR reason                                 push   -> CHANGED name text
    /// A name is a control's name (txtEntryCall, lblBand, lblMode, lblDialogue) or an entry box's name
    /// without "txtEntry" (call); case does not matter. Line breaks inside a text are sent as spaces.
    /// </summary>
    public static class N3FJPTCP
    {
        public static int Port = 1200;
        // Off: only programs on this computer may connect.
        public static bool ListenOnAllAddresses;
        /// <summary>What the server is doing, for the settings form.</summary>
        public static string State = "Off";

        public static bool Listening
        {
            get { return listener != null; }
        }

        private static Form form;
        private static List<Control> entryControls = new List<Control>();
        private static Label dialogue;
        private static RigInterface rig;
        private static TcpListener listener;
        private static readonly List<ApiConnection> connections = new List<ApiConnection>();

        private class ApiConnection
        {
            public TcpClient Client;
            public StreamWriter Writer;
            public string Name;

            // Replies come from the connection's thread and pushes from the window's, so one at a time.
            public bool Send(string line)
            {
                lock (this)
                {
                    try
                    {
                        Writer.Write(line + "\n");
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the form whose entry controls the API reaches; the rig's frequency reports are pushed too.
        /// </summary>
        public static void Initialize(Form mainForm, List<Control> controls, Label dialogueLabel, RigInterface rigInterface)
        {
            form = mainForm;
            entryControls = new List<Control>(controls);
            dialogue = dialogueLabel;
            if (rig != null)
                rig.FrequencyData -= RigFrequencyData;
            rig = rigInterface;
            if (rig != null)
                rig.FrequencyData += RigFrequencyData;
        }

        private static void RigFrequencyData(string frequency, string band, string mode)
        {
            if (Variables.N3FJPTCPEnabled)
                Broadcast("CHANGED FREQ " + frequency);
        }

        /// <summary>
        /// Starts listening on Port; a port that cannot be had is told in State and the dialogue.
        /// </summary>
        public static void Open()
        {
            Close();
            if (form == null)
            {
                State = "Not started: the log window is not open.";
                return;
            }
            try
            {
                listener = new TcpListener(ListenOnAllAddresses ? IPAddress.Any : IPAddress.Loopback, Port);
                listener.Start();
                State = "Listening on " + listener.LocalEndpoint;
                Thread accept = new Thread(AcceptLoop) { IsBackground = true, Name = "API server" };
                accept.Start(listener);
            }
            catch (SocketException ex)
            {
                listener = null;
                State = "Could not listen on port " + Port + ": " + ex.Message;
                if (dialogue != null)
                    dialogue.Text = "API server: " + State;
            }
        }

        // Stops listening and drops every connected program.
        public static void Close()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
            lock (connections)
            {
                foreach (ApiConnection c in connections)
                    c.Client.Close();
                connections.Clear();
            }
            State = "Off";
        }

        // The addresses of the programs connected now.
        public static string[] ClientNames()
        {
            lock (connections)
                return connections.Select(c => c.Name).ToArray();
        }

        // Pushes the changed control's text to every connected program.
        public static void UpdateAllTextboxChanges(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c != null && listener != null)
                Broadcast("CHANGED " + c.Name + " " + Flat(c.Text));
        }

        private static void Broadcast(string line)
        {
            ApiConnection[] all;
            lock (connections)
                all = connections.ToArray();
            foreach (ApiConnection c in all)
            {
                if (!c.Send(line))
                    Drop(c);
            }
        }

        private static void Drop(ApiConnection c)
        {
            lock (connections)
                connections.Remove(c);
            c.Client.Close();
        }

        private static void AcceptLoop(object state)
        {
            TcpListener own = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = own.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // Close stopped this listener
                }
                ApiConnection c = new ApiConnection { Client = client, Name = client.Client.RemoteEndPoint.ToString() };
                c.Writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                lock (connections)
                    connections.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "API client " + c.Name }.Start();
            }
        }

        private static void Serve(ApiConnection c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.Client.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The controls belong to the form's thread, so each request runs there.
                    string request = line.Trim();
                    string reply = (string)form.Invoke(new Func<string>(() => Handle(request)));
                    if (reply == null || !c.Send(reply))
                        break;
                }
            }
            catch (Exception)
            {
                // the connection was closed, or the form is gone
            }
            Drop(c);
        }

        private static string FirstWord(ref string text)
        {
            int space = text.IndexOf(' ');
            string word = space < 0 ? text : text.Substring(0, space);
            text = space < 0 ? "" : text.Substring(space + 1);
            return word;
        }

        private static string Flat(string text)
        {
            return (text ?? "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        private static Control FindControl(string name)
        {
            foreach (Control c in entryControls.Concat(form.Controls.Find("lblBand", true)).Concat(form.Controls.Find("lblMode", true)))
            {
                if (string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Name, "txtEntry" + name, StringComparison.OrdinalIgnoreCase))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// Carries out one request on the form's thread; null closes the connection.
        /// </summary>
        private static string Handle(string request)
        {
            string verb = FirstWord(ref request).ToUpperInvariant();
            Control control;
            switch (verb)
            {
                case "SET":
                    control = FindControl(FirstWord(ref request));
                    if (control == null || control is Label)
                        return "ERROR no entry box by that name";
                    control.Text = request;
                    return "OK";
                case "GET":
                    control = FindControl(request.Trim());
                    return control == null ? "ERROR no control by that name" : "VALUE " + control.Name + " " + Flat(control.Text);
                case "FIELDS":
                    return "FIELDS " + string.Join(" ", entryControls.Select(c => c.Name));
                case "LOG":
                    return LogContact();
                case "FREQ":
                    if (request.Length == 0)
                        return "FREQ " + RigInterface.strFrequency;
                    double mhz;
                    if (!double.TryParse(request, NumberStyles.Float, CultureInfo.InvariantCulture, out mhz) || mhz <= 0)
                        return "ERROR the frequency must be a number of MHz";
                    RigInterface.ChangeFrequency(mhz, true, true);
                    return "OK";
                case "BYE":
                    return null;
            }
            return "ERROR unknown request " + verb;
        }

        /// <summary>
        /// Logs the entry boxes as Enter does; only a contact that was taken sets LastEnteredCall.
        /// </summary>
        private static string LogContact()
        {
            Form1 main = form as Form1;
            if (main == null)
                return "ERROR this window cannot log";
            string last = main.LastEnteredCall;
            main.LastEnteredCall = null;
            main.LogTheContact();
            if (main.LastEnteredCall != null)
                return "LOGGED " + main.LastEnteredCall;
            main.LastEnteredCall = last;
            return "ERROR " + Flat(dialogue != null ? dialogue.Text : "not logged");
        }
    }
}
