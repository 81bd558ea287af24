using System.Security.Cryptography.Pkcs;
using Support.ReestrService;

namespace Support
{
	/// <summary>
	/// Класс события CMS.
	/// </summary>
	public class ReceiptRequestEvent : BaseRequestEvent
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="eventInfo"> Информация о событии.</param>
		/// <param name="detailsInfo"> Данные о событии.</param>
		public ReceiptRequestEvent(eventStruct eventInfo, loadEventDetailsOut detailsInfo)
			: base(eventInfo, EventType.RECEIPT)
		{
			// Decrypt looks up the recipient key in the current user's and machine's certificate
			// stores. It throws if none matches, and parseEvent does not catch that.
			var ems = new EnvelopedCms();
			ems.Decode(detailsInfo.binary);
			ems.Decrypt();
            // The decrypted bytes are stored unchanged. FileSystemRepository writes them directly
            // as a .zip file.
            FileContent = ems.ContentInfo.Content;
		}
	}
}
