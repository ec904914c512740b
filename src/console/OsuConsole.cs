/*
 * Static wrappers around System.Console. WriteLine and WriteLineRed first print a coloured UTC
 * timestamp through WriteDate, then the text in white or red. The read methods pass input straight
 * through from the console.
 */
using System;

namespace Osu_MemoryApi.console
{
    class OsuConsole
    {
        public static  void Write(string txt)
        {
            Console.Write(txt);
        }

        public static void WriteLine(string txt)
        {
            WriteDate();

            // WriteDate leaves the colour at DarkGray, so white is set again before the text.
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(txt);
        }

        public static void WriteLineRed(string txt)
        {
            WriteDate();

            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(txt);
            // Restores white so that later plain Console output is not printed in red.
            Console.ForegroundColor = ConsoleColor.White;
        }
        

        public static void WriteDate()
        {
            // Reading UtcNow once makes every printed component come from the same instant. The
            // time is UTC, not local time.
            DateTime date = DateTime.UtcNow;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write("[");
            Console.ForegroundColor = ConsoleColor.Green;
            // The components are written without zero padding, so 9 h 5 min 3 s prints as 9:5:3.
            Console.Write($"{date.Year}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write("-");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write($"{date.Month}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write("-");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write($"{date.Day}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write(" ");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write($"{date.Hour}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write(":");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write($"{date.Minute}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write(":");
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write($"{date.Second}");
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Write("]");
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.Write("-> ");
        }

        public static ConsoleKeyInfo ReadKey()
        {
            // Console.ReadKey without arguments echoes the pressed key to the console.
            return Console.ReadKey();
        }

        public static int Read()
        {
            // Returns -1 once the input stream has no more characters.
            return Console.Read();
        }

        public static string ReadLine()
        {
            return Console.ReadLine();
        }
    }
}
