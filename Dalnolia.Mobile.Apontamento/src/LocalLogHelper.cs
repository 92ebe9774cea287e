/*
 * Appends timestamped entries to a log file in the executing assembly's folder, named by a GUID
 * that NovoArquivo picks. NovoArquivo must run first: with no name, building the path throws and
 * the entry is dropped.
 */
using System;
using System.IO;
using System.Reflection;

namespace Dalnolia.Mobile.Apontamento
{
    public static class LocalLogHelper
    {
        static string NomeArquivo;
        static readonly object __lock = new object();

        public static void NovoArquivo()
        {
            NomeArquivo = Guid.NewGuid().ToString();
        }

        public static void SalvarLog(params string[] text)
        {
            // Every failure in this block, including a missing file name or an I/O error, is
            // swallowed, so logging never throws to the caller.
            try
            {
                // The lock serializes writers in this process, so entries from different threads
                // do not interleave in the file.
                lock (__lock)
                {
                    var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), NomeArquivo);

                    if (!File.Exists(path))
                        File.Create(path).Close();

                    using (var w = File.AppendText(path))
                    {
                        w.WriteLine();
                        w.WriteLine($"Ocorrência: {DateTime.Now}");
                        w.WriteLine("Logs:");

                        foreach (var line in text)
                        {
                            w.WriteLine(line);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
