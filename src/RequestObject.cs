/*
 * Plain data holder for one request, with settable properties and no checks or defaults, so every
 * string starts as null and the date as DateTime.MinValue.
 */
using System;

namespace Support
{
	/// <summary>
	/// Информация о запросе.
	/// </summary>
	public class RequestObject
	{
		public string DocumentPath { get; set;}

		public string ArchivePath{get;set;}

		public string RequestNumber { get; set; }

		public DateTime RequestDateTime { get; set; }

		public string RegionCode { get; set; }

		public string RequestType { get; set; }

		public string Okato { get; set; }

		public string Oktmo { get; set; }

        public string TypeDoc { get; set; }

        public string ObjDef { get; set; }
	}
}
