using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Support
{
	/// <summary>
	/// Класс для обновления очередей.
	/// </summary>
	class ServiceUpdater : IDataStore
	{
		public delegate void NewItemsCallback(IEnumerable<string> items);

		public event NewItemsCallback NewItemsEvent;

		private static ServiceUpdater _updater;
		private DateTime? _lastUpdatetime;
		private Timer _timer;
		private TimeSpan _span;

		/// <summary>
		/// Получение экземпляра синглтона.
		/// </summary>
		/// <returns>Ссылка на объект ServiceUpdater.</returns>
		public static ServiceUpdater GetInstance()
		{
			if (_updater == null)
			{
				throw new SubsystemNotInitialized("ServiceUpdater");
			}
			return _updater;
		}

		/// <summary>
		/// Инициализация ServiceUpdater.
		/// </summary>
		/// <param name="span">Период обновления.</param>
		public static void Init(TimeSpan span)
		{
			_updater = new ServiceUpdater(span);
		}

		/// <summary>
		/// Будет использоваться для destroy подсистемы.
		/// </summary>
		public static void Destroy()
		{
			// The timer is stopped with the instance; Init starts a new one.
			if (_updater != null) _updater._timer.Dispose();
			_updater = null;
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="span"> Период опроса сервиса в поисках обновлений. </param>
		private ServiceUpdater(TimeSpan span)
		{
			_lastUpdatetime = null;
			UpdateTimeChanged(span);
		}

		/// <summary>
		/// Изменяет период обновления и запускает таймер.
		/// </summary>
		public void UpdateTimeChanged(TimeSpan span)
		{
			_span = span;
			// Only the first call creates the timer. Later calls change just the period.
			if (_timer == null)
			{
				_timer = new Timer();
				// The timer ticks every 30 minutes whatever the period is. The period is only
				// enforced in Synchronization, so the effective delay is rounded up to a multiple
				// of the tick.
				_timer.Interval = (int)(new TimeSpan(0, 0, 30, 0).TotalMilliseconds); // проверка позволит запустить синхронизацию с настраиваемыми интервалами
				_timer.Tick += OnTimedEvent;
				_timer.Start();
			}
		}

		/// <summary>
		/// Сработка таймера. Произвести синхронизацию.
		/// </summary>
		private void OnTimedEvent(object sender, EventArgs e)
		{
			Synchronization();
		}

		/// <summary>
		/// Производит обновление, если необходимо.
		/// </summary>
		public void Synchronization()
		{
			// The first call always syncs. The time is stamped before the work, so a failed sync
			// still waits out the full period.
			if (!_lastUpdatetime.HasValue || DateTime.Now - _lastUpdatetime.Value > _span)
			{
				_lastUpdatetime = DateTime.Now;
				SynchronizationImpl();
			}
		}

		public void SynchonizeWithoutChecks()
		{
			_lastUpdatetime = DateTime.Now;
			SynchronizationImpl();
		}

		private void SynchronizationImpl()
		{
			#region Получение данных из сервиса

			// The user may be asked to choose a certificate here; if none is chosen, nothing is
			// fetched.
			var control = CertificatesControl.GetInstance();
			if (!control.CheckUserCertificate())
			{
				control.UserCertificateThumbprint = string.Empty;
				control.ChooseUserCertificate();
			}
			if (string.IsNullOrEmpty(control.UserCertificateThumbprint))
			{
				System.Windows.Forms.MessageBox.Show("Сертификат не выбран. Действие отменено.", "Внимание");
				return;
			}
			var serviceClient = new ServiceWrapper(control.UserCertificate);
			var database = DatabaseStore.GetInstance();
			IEnumerable<BaseRequestEvent> events = null;
			try
			{
				// Events are requested starting after the last event ID stored in the database.
				// Fetch errors are swallowed, and the sync ends without raising the event.
				events = serviceClient.GetEvents(database.LastEventID);
			}
			catch (Exception)
			{
			}

			#endregion Получение данных из сервиса

			if (events == null) return;

			var items = events as List<BaseRequestEvent> ?? events.ToList();
			var newItems = new HashSet<string>();

			foreach (var ev in items)
			{
				try
				{
					if (ev is StatusRequestEvent)
						CreateEvent(ev as StatusRequestEvent);
					else if (ev is DocumentRequestEvent)
						CreateEvent(ev as DocumentRequestEvent);
					else if (ev is ReceiptRequestEvent)
						CreateEvent(ev as ReceiptRequestEvent);
					// A request number is reported only if storing its event succeeded. The set
					// reports each number once.
					newItems.Add(ev.RequestNumber);
				}
				catch (Exception)
				{
					// The events after one that could not be stored are left too, so the next sync
					// fetches them again from the last stored event instead of skipping it.
					break;
				}
			}

			if (newItems.Any())
				OnNewItemsEvent(newItems);
		}

		/// <summary>
		/// Создание запроса через этот класс не поддерживается.
		/// </summary>
		/// <param name="request"> Информация о запросе. </param>
		public void CreateRequest(RequestObject request)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Создает событие в архиве
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(StatusRequestEvent eventInfo)
		{
				// Файл не сохраняем, если статус. Пока не требуется.
		        FileSystemRepository.GetInstance().CreateEvent(eventInfo);
		        DatabaseStore.GetInstance().CreateEvent(eventInfo);
		}

		/// <summary>
		/// Создает событие в архиве
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(DocumentRequestEvent eventInfo)
		{
		        FileSystemRepository.GetInstance().CreateEvent(eventInfo);
                DatabaseStore.GetInstance().CreateEvent(eventInfo);
            }

		/// <summary>
		/// Создает событие в архиве
		/// </summary>
		/// <param name="eventInfo"> Информация о событии. </param>
		public void CreateEvent(ReceiptRequestEvent eventInfo)
		{
		        FileSystemRepository.GetInstance().CreateEvent(eventInfo);
		        DatabaseStore.GetInstance().CreateEvent(eventInfo);
		    }

		private void OnNewItemsEvent(IEnumerable<string> items)
		{
			var callback = NewItemsEvent;
			if (callback != null)
				callback(items);
		}
	}
}
