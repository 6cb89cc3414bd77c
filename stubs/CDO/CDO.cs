// Stand-in for the COM libraries CDO (Microsoft CDO for Windows 2000) and ADODB, which Mono cannot load:
// only the members that CampaignService and ReportMailService call. Message.Send() sends the message
// through System.Net.Mail with the configuration fields and message fields that the caller set.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace ADODB
{
    internal class Field
    {
        public object Value;
    }

    internal class Fields
    {
        private readonly Dictionary<string, Field> fields = new Dictionary<string, Field>();

        public Field this[string name]
        {
            get
            {
                if (!fields.ContainsKey(name)) fields[name] = new Field();
                return fields[name];
            }
        }

        /// <summary>
        /// Update does nothing here, while in CDO it commits changed configuration fields. Send in
        /// this stub reads the fields directly, so values take effect without it.
        /// </summary>
        public void Update()
        {
        }

        internal string Text(string name)
        {
            return Convert.ToString(this[name].Value);
        }
    }
}

namespace CDO
{
    internal enum CdoSendUsing
    {
        cdoSendUsingPort = 2
    }

    internal enum CdoProtocolsAuthentication
    {
        cdoBasic = 1
    }

    internal interface IConfiguration
    {
        ADODB.Fields Fields { get; }
    }

    internal interface Message
    {
        IConfiguration Configuration { get; }
        string HTMLBody { get; set; }
        string Subject { get; set; }
        string From { get; set; }
        string To { get; set; }
        string BCC { get; set; }
        void Send();
    }

    internal class Configuration : IConfiguration
    {
        public ADODB.Fields Fields { get; } = new ADODB.Fields();
    }

    internal class MessageClass : Message
    {
        private const string Schema = "http://schemas.microsoft.com/cdo/configuration/";

        public IConfiguration Configuration { get; } = new Configuration();
        public string HTMLBody { get; set; } = "";
        public string Subject { get; set; } = "";
        public string From { get; set; } = "";
        public string To { get; set; } = "";
        public string BCC { get; set; } = "";

        public void Send()
        {
            ADODB.Fields fields = Configuration.Fields;
            MailMessage mail = new MailMessage();
            mail.From = new MailAddress(From);
            foreach (string address in To.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)) mail.To.Add(address.Trim());
            foreach (string address in BCC.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)) mail.Bcc.Add(address.Trim());
            mail.Subject = Subject;
            mail.Body = HTMLBody;
            mail.IsBodyHtml = true;
            // Only the server, port, SSL and authentication fields are read. An unset port makes
            // int.Parse throw, whereas CDO falls back to port 25.
            SmtpClient client = new SmtpClient(fields.Text(Schema + "smtpserver"), int.Parse(fields.Text(Schema + "smtpserverport")));
            client.EnableSsl = fields.Text(Schema + "smtpusessl").ToLower() == "true";
            if (fields.Text(Schema + "smtpauthenticate") == CdoProtocolsAuthentication.cdoBasic.ToString() || fields.Text(Schema + "smtpauthenticate") == "1")
                client.Credentials = new NetworkCredential(fields.Text(Schema + "sendusername"), fields.Text(Schema + "sendpassword"));
            client.Send(mail);
        }
    }
}
