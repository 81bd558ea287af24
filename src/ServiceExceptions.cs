/*
 * Defines the exceptions thrown by the service, archive and update code. Every type derives from
 * ServiceException, so one catch of that type covers them all. The three types without an access
 * modifier are internal to the assembly.
 */
using System;
using System.Text;

namespace Support
{
	public class ServiceException : Exception
    {
        public ServiceException()
        {
            
        }

        public ServiceException(string message)
            : base(message)
        {
            
        }
    }

    public class UserCertificateFault : ServiceException
    {
        public UserCertificateFault(string message)
            : base(message)
        {
        }
    }

    public class RecipientCertificateFault : ServiceException
    {
        public RecipientCertificateFault(string message)
            : base(message)
        {
        }
    }
    /// <summary>
    /// Недостаточно прав на папку с архивом.
    /// </summary>
    class NotEnoughFileSystemRights : ServiceException
    {
        public NotEnoughFileSystemRights(string message)
            :base(message)
        {
        }
    }

	/// <summary>
	/// Запрос к не проинициализированному подсистему.
	/// </summary>
	class SubsystemNotInitialized : ServiceException
	{
		/// <summary>
		/// Takes the subsystem name, not a full message, and appends it to a fixed text;
		/// FileSystemRepository and ServiceUpdater pass their own class names from GetInstance.
		/// </summary>
		public SubsystemNotInitialized(string subsystem)
			: base("Обращение к неинициализированной подсистеме : " + subsystem)
		{
		}
	}

	/// <summary>
	/// При обновлении произошла ошибка с номером схемы кодов запросов
	/// </summary>
	class IncorrectRequestTypeDictionary : ServiceException
	{
		public IncorrectRequestTypeDictionary(int version)
			: base(new StringBuilder().AppendFormat("В процессе обновления произошла ошибка. Схема кодов запросов для версии {0} некорректна. Обратитесь в службу поддержки.", version).ToString())
		{
		}

		/// <summary>
		/// The bool only selects this overload over the single-int one, and its value is never
		/// read.
		/// </summary>
		public IncorrectRequestTypeDictionary(int version, bool fake)
			: base(new StringBuilder().AppendFormat("Попытка записать в базу вторую схему для версии {0}. Обратитесь в службу поддержки.", version).ToString())
		{
		}

		/// <summary>
		/// The date is formatted with DateTime.ToString under the current culture.
		/// </summary>
		public IncorrectRequestTypeDictionary(DateTime time): base(new StringBuilder().AppendFormat("Не найден справочник кодов запросов для даты {0}. Обратитесь в службу поддержки.", time.ToString()).ToString())
		{}

		/// <summary>
		/// The long count makes this overload distinct from (int, bool), and the count appears in
		/// the message.
		/// </summary>
		public IncorrectRequestTypeDictionary(int version, long count): base(new StringBuilder().AppendFormat("В базе обнаружено более одного справочника кодов запросов для версии {0}. Число справочников {1}.", version, count).ToString())
		{}
	}
}
