/*
 * Command-line driver for the library, with two modes chosen by the arguments. In monitor mode it
 * subscribes console printers to the kernel's events, attaches and synchronises once. It then
 * waits for Enter before detaching, and each refresh request from the kernel in that time reprints
 * every request group with its status events. In send mode it builds request parameters from the
 * arguments, checks them with ArchiveSender.ValidateParams and sends the folder and archive in one
 * call. Exit codes are 0 on success, 1 on rejected parameters or a failed send, and 2 on
 * unrecognised arguments.
 */
using System;
using System.Linq;
using Support;
using Support.Api;

namespace RequestMonitorExample
{
    /// <summary>
    /// Uses the library as the monitoring and sending programs do.
    ///   monitor: attaches the monitor with its pipe server, synchronises with the service, lists the
    ///            requests by type with their statuses, and detaches on Enter;
    ///   send &lt;documents folder&gt; &lt;archive.zip&gt; &lt;region&gt; &lt;type&gt; &lt;okato&gt;: sends a request.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "monitor")
            {
                Monitor();
                return 0;
            }
            // Requires exactly six arguments in this order: the word send, documents folder,
            // archive path, region, type and OKATO.
            if (args.Length == 6 && args[0] == "send")
            {
                var parameters = new RequestParams { Region = args[3], RequestType = args[4], Okato = args[5] };
                if (!ArchiveSender.ValidateParams(parameters))
                {
                    Console.WriteLine("Не заполнены регион, тип запроса или ОКАТО.");
                    return 1;
                }
                bool sent = new ArchiveSender(args[1], args[2]).Send(parameters);
                Console.WriteLine(sent ? "Запрос отправлен." : "Запрос не отправлен.");
                return sent ? 0 : 1;
            }
            Console.WriteLine("usage: RequestMonitorExample.exe monitor");
            Console.WriteLine("       RequestMonitorExample.exe send <documents folder> <archive.zip> <region> <type> <okato>");
            return 2;
        }

        static void Monitor()
        {
            var kernel = new Kernel();
            // The handlers are attached before Attach so that events raised during attachment or
            // the first synchronisation already reach the console.
            kernel.UpdateGuiRequest += () => PrintRequests(kernel);
            kernel.NewItemsEvent += numbers => Console.WriteLine("Новые события по запросам: " + string.Join(", ", numbers));
            kernel.Attach(true);
            Console.WriteLine("Репозиторий: " + kernel.FileSystemRepositoryPath);
            kernel.Synchronization(false);
            Console.WriteLine("Ожидание запросов. Enter - выход.");
            Console.ReadLine();
            kernel.Detach();
        }

        static void PrintRequests(Kernel kernel)
        {
            string warning = null;
            // GetRequests may fill warning, which is printed once after all groups have been
            // listed.
            foreach (var group in kernel.GetRequests(ref warning))
            {
                Console.WriteLine(group.Key);
                foreach (var request in group.Value)
                {
                    Console.WriteLine("  {0}  {1:g}  регион {2}", request.ReqNumber, request.Date, request.Region);
                    foreach (var status in kernel.GetStatusEvents(request.ID))
                    {
                        Console.WriteLine("    {0:g}  {1}  {2}", status.DateTime, status.StatusCode, status.Message);
                    }
                }
            }
            if (!string.IsNullOrEmpty(warning)) Console.WriteLine(warning);
        }
    }
}
