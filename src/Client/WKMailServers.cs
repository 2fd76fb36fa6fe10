/*
 * Maps the domain of an e-mail address to preset POP, IMAP and SMTP connection settings.
 * WKServerInfo holds a host, port, SSL flag and authentication flag for each protocol, plus a
 * FullLogin flag. WKMailServers fills a fixed table of eleven entries once, in its static
 * constructor, and GetInfo looks up the part after '@' in that table.
 */
using System;
using ZvitInterface;

namespace ZvitClientInterface.Client
{
	public class WKServerInfo
	{
		public string Domain
		{ get; set; }

		public string POPServer
		{ get; set; }
		public ushort POPPort
		{ get; set; }
		public bool POPSSL
		{ get; set; }
		public bool POPAuth
		{ get; set; }

		public string IMAPServer
		{ get; set; }
		public ushort IMAPPort
		{ get; set; }
		public bool IMAPSSL
		{ get; set; }
		public bool IMAPAuth
		{ get; set; }

		public string SMTPServer
		{ get; set; }
		public ushort SMTPPort
		{ get; set; }
		public bool SMTPSSL
		{ get; set; }
		public bool SMTPAuth
		{ get; set; }

		/// <summary>
		/// False whenever the thirteen-argument constructor is used.
		/// </summary>
		public bool FullLogin
		{ get; set; }

		public WKServerInfo(string pDomain, string pPOPServer, ushort pPOPPort, bool pPOPSSL, bool pPOPAuth,
			string pIMAPServer, ushort pIMAPPort, bool pIMAPSSL, bool pIMAPAuth, string pSMTPServer,
			ushort pSMTPPort, bool pSMTPSSL, bool pSMTPAuth, bool fullLogin)
		{
			Domain = pDomain;
			POPServer = pPOPServer;
			POPPort = pPOPPort;
			POPSSL = pPOPSSL;
			POPAuth = pPOPAuth;
			IMAPServer = pIMAPServer;
			IMAPPort = pIMAPPort;
			IMAPSSL = pIMAPSSL;
			IMAPAuth = pIMAPAuth;
			SMTPServer = pSMTPServer;
			SMTPPort = pSMTPPort;
			SMTPSSL = pSMTPSSL;
			SMTPAuth = pSMTPAuth;
			FullLogin = fullLogin;
		}

		/// <summary>
		/// Chains to the full constructor with fullLogin false. The table uses this form for four
		/// entries.
		/// </summary>
		public WKServerInfo(string pDomain, string pPOPServer, ushort pPOPPort, bool pPOPSSL, bool pPOPAuth,
			string pIMAPServer, ushort pIMAPPort, bool pIMAPSSL, bool pIMAPAuth, string pSMTPServer,
			ushort pSMTPPort, bool pSMTPSSL, bool pSMTPAuth) : this(pDomain, pPOPServer, pPOPPort, pPOPSSL, pPOPAuth,
			pIMAPServer, pIMAPPort, pIMAPSSL, pIMAPAuth, pSMTPServer,
			pSMTPPort, pSMTPSSL, pSMTPAuth, false)
		{}
	}

	public static class WKMailServers
	{
		static WKServerInfo[] _Infos;
		static WKMailServers()
		{
			// The array size must match the assignments below. Adding an entry without raising the
			// size makes the type's initialization fail.
			_Infos = new WKServerInfo[11];

			_Infos[0] = new WKServerInfo("gmail.com", "pop.gmail.com", 995, true, true,
				"imap.gmail.com", 993, true, true, "smtp.gmail.com", 465, true, true, true);

			_Infos[1] = new WKServerInfo("ukr.net", "pop3.ukr.net", 110, false, true,
				"imap.ukr.net", 993, true, true, "smtp.ukr.net", 465, true, true, true);

			_Infos[2] = new WKServerInfo("meta.ua", "pop.meta.ua", 995, true, true,
				"imap.meta.ua", 993, true, true, "smtp.meta.ua", 465, true, true, true);

			// Plain ports 110, 143 and 25 with SSL off. The fourteenth argument is omitted, so
			// FullLogin is false.
			_Infos[3] = new WKServerInfo("online.ua", "pop3.online.ua", 110, false, true,
				"imap.online.ua", 143, false, true, "smtp.online.ua", 25, false, true);

			// SMTP authentication is off for this entry only.
			_Infos[4] = new WKServerInfo("voliacable.com", "inmail.voliacable.com", 110, false, true,
				"inmail.voliacable.com", 143, false, true, "outmail.voliacable.com", 25, false, false);

			_Infos[5] = new WKServerInfo("cityisp.example", "cityisp.example", 110, false, true,
				"cityisp.example", 143, false, true, "cityisp.example", 25, false, true);

			_Infos[6] = new WKServerInfo("vendoroffice.example", "pop3.office.vendoroffice.example", 110, false, true,
				"imap.office.vendoroffice.example", 143, false, true, "smtp.office.vendoroffice.example", 25, false, true);

			_Infos[7] = new WKServerInfo("reportmail.example", "mail.reportmail.example", 110, false, true,
				"mail.reportmail.example", 143, false, true, "mail.reportmail.example", 25, false, true, true);

			// Three domains share one set of hosts. Lookup is by domain alone, so each domain
			// needs its own entry.
			_Infos[8] = new WKServerInfo("regionaldealer.example", "mail.reportmail.example", 110, false, true,
				"mail.reportmail.example", 143, false, true, "mail.reportmail.example", 25, false, true, true);

			_Infos[9] = new WKServerInfo("partnerdealer.example", "mail.reportmail.example", 110, false, true,
				"mail.reportmail.example", 143, false, true, "mail.reportmail.example", 25, false, true, true);

			_Infos[10] = new WKServerInfo("yandex.ua", "pop.yandex.ua", 995, true, true,
				"imap.yandex.ua", 993, true, true, "smtp.yandex.ua", 465, true, true, true);
		}

		/// <summary>
		/// Returns null when the text does not split into exactly two parts on '@', or when no
		/// domain matches. Text with two '@' signs, for example, gives three parts and null.
		/// </summary>
		public static WKServerInfo GetInfo(string eMail)
		{
			WKServerInfo ret = null;
			string[] splitted = eMail.Split('@');

			if (splitted.Length == 2)
			{
				// Only the input is lowercased, and the comparison is exact, so a subdomain does
				// not match its parent domain.
				splitted[1] = splitted[1].ToLower();
				foreach (WKServerInfo info in _Infos)
				{
					if (info.Domain == splitted[1])
					{
						ret = info;
						// The first match wins, and no domain appears twice in the table.
						break;
					}
				}
			}

			return ret;
		}
	}
}
