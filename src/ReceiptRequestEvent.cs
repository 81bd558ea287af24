using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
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
			// The recipient key is looked up among the user's personal certificates with private
			// keys. Decrypt throws if none matches, and parseEvent does not catch that.
			var ems = new EnvelopedCms();
			ems.Decode(detailsInfo.binary);
			ems.Decrypt(new X509Certificate2Collection(new Store().ToArray()));
            // The decrypted bytes are stored unchanged. FileSystemRepository writes them directly
            // as a .zip file.
            FileContent = ems.ContentInfo.Content;
		}
	}
}
