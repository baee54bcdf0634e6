using System;
using System.Net.Mail;
using System.Text;
using IniFileSystem;

namespace AppPoolMail
{
	/// <summary>
	/// The alert mail, sent to the server and address in Configuration.ini's [MailConfiguration]
	/// </summary>
	public class PoolMail
	{
		/// <summary>
		/// false when the mail could not be sent
		/// </summary>
		public bool SendAlertMail(string Body)
		{
			IniFile iFile = new IniFile(System.IO.Directory.GetCurrentDirectory().ToString() + "\\Configuration.ini");
			try
			{
				MailMessage Mail = new MailMessage(iFile.ReadString("MailConfiguration", "MailFrom", ""), iFile.ReadString("MailConfiguration", "MailTo", ""));
				Mail.Subject = "IIS检查精灵通知邮件";
				Mail.SubjectEncoding = Encoding.UTF8;
				Mail.Body = Body;
				Mail.BodyEncoding = Encoding.UTF8;
				SmtpClient Client = new SmtpClient(iFile.ReadString("MailConfiguration", "SmtpServer", "localhost"), int.Parse(iFile.ReadString("MailConfiguration", "SmtpPort", "25")));
				Client.Send(Mail);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
