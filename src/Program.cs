/*
 * Switches a game install between summer and winter asset archives by renaming files that sit
 * beside the executable. Main first refuses to run while a process named gta_sa is alive. It then
 * works out the installed season from a state file, or from which parked archive exists, and picks
 * a target from the first argument, a key press, or by toggling. A switch parks the active
 * archives under the other season's suffix, moves the target copies into the plain names, and
 * records the new season in _season_state.txt.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        // UTF-8 output lets the Cyrillic messages print; any exception from setting the window
        // title is swallowed so it can never stop the run.
        Console.OutputEncoding = Encoding.UTF8;
        try { Console.Title = "Смена сезона: Лето / Зима"; } catch { }

        Console.ForegroundColor = ConsoleColor.Cyan;
        Console.WriteLine("========================================================");
        Console.WriteLine("        СМЕНА СЕЗОНА ДЛЯ СБОРКИ CRMP / SAMP");
        Console.WriteLine("========================================================");
        Console.ResetColor();
        Console.WriteLine();

        // GetProcessesByName matches the name without the .exe extension and returns an empty
        // array when nothing matches; if any instance is found the tool exits before touching a
        // file.
        Process[] gameProcesses = Process.GetProcessesByName("gta_sa");
        if (gameProcesses != null && gameProcesses.Length > 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("[ОШИБКА] Игра gta_sa.exe сейчас запущена!");
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Пожалуйста, закройте игру перед переключением сезона.");
            Console.ResetColor();
            Console.WriteLine("\nНажмите любую клавишу для выхода...");
            // ReadKey throws when input is redirected, so every pause in this program is guarded
            // by this check.
            if (!Console.IsInputRedirected)
            {
                Console.ReadKey();
            }
            return;
        }

        // BaseDirectory is the executable's folder, not the working directory, so the tool must
        // live in the game root with a models folder beneath it.
        string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        string modelsDir = Path.Combine(baseDir, "models");
        string seasonStateFile = Path.Combine(baseDir, "_season_state.txt");

        // The state file wins when present; its text is trimmed and upper-cased, so "summer\n"
        // reads as SUMMER, and any other text stays unmatched and shows as undetermined.
        string currentSeason = "UNKNOWN";
        if (File.Exists(seasonStateFile))
        {
            currentSeason = File.ReadAllText(seasonStateFile).Trim().ToUpper();
        }
        else
        {
            // A parked .summer archive means winter is active; summer is tested first, so if both
            // parked copies exist the result is WINTER.
            if (File.Exists(Path.Combine(modelsDir, "gta3.img.summer")))
            {
                currentSeason = "WINTER";
            }
            else if (File.Exists(Path.Combine(modelsDir, "gta3.img.winter")))
            {
                currentSeason = "SUMMER";
            }
        }

        Console.Write("Текущий установленный сезон: ");
        if (currentSeason == "SUMMER")
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("[ ЛЕТО / ВЕСНА ]");
        }
        else if (currentSeason == "WINTER")
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("[ ЗИМА ]");
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("[ НЕ ОПРЕДЕЛЕН ]");
        }
        Console.ResetColor();
        Console.WriteLine();

        string targetSeason = null;

        if (args.Length > 0)
        {
            // Matching is a lower-cased substring test on English or Russian stems or the digits 1
            // and 2, e.g. "--Winter" becomes "--winter", contains "win", and selects WINTER; an
            // unrecognised argument leaves the target null.
            string arg = args[0].Trim().ToLower();
            if (arg.Contains("sum") || arg.Contains("лет") || arg.Contains("весн") || arg == "1")
            {
                targetSeason = "SUMMER";
            }
            else if (arg.Contains("win") || arg.Contains("зим") || arg == "2")
            {
                targetSeason = "WINTER";
            }
        }

        // The menu appears only when no argument chose a season and a keyboard is available; '3'
        // or Enter toggles, and any other key exits with no changes.
        if (string.IsNullOrEmpty(targetSeason) && !Console.IsInputRedirected)
        {
            Console.WriteLine("Выберите действие:");
            Console.WriteLine("  1 - Включить ЛЕТО / ВЕСНУ");
            Console.WriteLine("  2 - Включить ЗИМУ");
            Console.WriteLine("  3 - Переключить на противоположный сезон");
            Console.WriteLine("  0 - Выход");
            Console.WriteLine();
            Console.Write("Введите цифру (1, 2, 3 или 0): ");
            ConsoleKeyInfo key = Console.ReadKey();
            Console.WriteLine();
            Console.WriteLine();

            if (key.KeyChar == '1')
            {
                targetSeason = "SUMMER";
            }
            else if (key.KeyChar == '2')
            {
                targetSeason = "WINTER";
            }
            else if (key.KeyChar == '3' || key.Key == ConsoleKey.Enter)
            {
                // The toggle only maps SUMMER to WINTER, so an UNKNOWN current season always
                // switches to SUMMER.
                targetSeason = (currentSeason == "SUMMER") ? "WINTER" : "SUMMER";
            }
            else
            {
                return;
            }
        }
        else if (string.IsNullOrEmpty(targetSeason))
        {
            // Non-interactive runs with no usable argument toggle automatically.
            targetSeason = (currentSeason == "SUMMER") ? "WINTER" : "SUMMER";
        }

        // With an UNKNOWN current season this never matches, so the switch always goes ahead.
        if (currentSeason == targetSeason)
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("[ИНФО] Сезон " + (targetSeason == "SUMMER" ? "ЛЕТО" : "ЗИМА") + " уже активен! Изменения не требуются.");
            Console.ResetColor();
            Console.WriteLine("\nНажмите любую клавишу для выхода...");
            if (!Console.IsInputRedirected)
            {
                Console.ReadKey();
            }
            return;
        }

        // Files to rename
        string currentImg = Path.Combine(modelsDir, "gta3.img");
        // The plain name is the active archive, and the .summer or .winter suffix holds the
        // parked, inactive copy.
        string summerImg = Path.Combine(modelsDir, "gta3.img.summer");
        string winterImg = Path.Combine(modelsDir, "gta3.img.winter");

        string currentMod = Path.Combine(modelsDir, "gamemod.img");
        string summerMod = Path.Combine(modelsDir, "gamemod.img.summer");
        string winterMod = Path.Combine(modelsDir, "gamemod.img.winter");

        // wintercheck file is in the root directory
        string currentCheck = Path.Combine(baseDir, "wintercheck");
        // The marker file has only a winter parked form: in summer it is parked as
        // wintercheck.winter, in winter it sits under its plain name.
        string winterCheck = Path.Combine(baseDir, "wintercheck.winter");

        try
        {
            if (targetSeason == "SUMMER")
            {
                // Apply Summer Seasons
                Console.WriteLine("Применение летних текстур...");
                // Only the gta3 summer archive is required; when it is missing the method returns
                // before any rename, so nothing changes.
                if (!File.Exists(summerImg))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("[ОШИБКА] Файл models\\gta3.img.summer не найден!");
                    Console.ResetColor();
                    if (!Console.IsInputRedirected) Console.ReadKey();
                    return;
                }

                // A stale parked copy is deleted first because File.Move throws when the
                // destination exists; for the same reason the active file is parked before the
                // target takes its name.
                if (File.Exists(winterImg)) File.Delete(winterImg);
                File.Move(currentImg, winterImg);
                File.Move(summerImg, currentImg);

                // gamemod is swapped only when its summer copy exists; otherwise whatever
                // gamemod.img is active stays in place.
                if (File.Exists(summerMod))
                {
                    if (File.Exists(winterMod)) File.Delete(winterMod);
                    File.Move(currentMod, winterMod);
                    File.Move(summerMod, currentMod);
                }

                // Moving the marker aside leaves no plain wintercheck file in summer.
                if (File.Exists(currentCheck))
                {
                    if (File.Exists(winterCheck)) File.Delete(winterCheck);
                    File.Move(currentCheck, winterCheck);
                }

                // The state is written only after every move has succeeded; an exception before
                // this point skips it, so the file keeps the previous season.
                File.WriteAllText(seasonStateFile, "SUMMER", Encoding.UTF8);

                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("========================================================");
                Console.WriteLine("   [УСПЕШНО] Установлен сезон: ЛЕТО / ВЕСНА!");
                Console.WriteLine("========================================================");
                Console.WriteLine("Все летние текстуры (дороги, трава, деревья, радар) включены.");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.WriteLine("Кастомные машины, скины и маппинг сохранены.");
                Console.ResetColor();
            }
            else
            {
                // Apply Winter Seasons
                Console.WriteLine("Применение зимних текстур...");
                // Mirror of the summer path: only the winter gta3 archive is required, and the
                // method returns before any rename when it is missing.
                if (!File.Exists(winterImg))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("[ОШИБКА] Файл models\\gta3.img.winter не найден!");
                    Console.ResetColor();
                    if (!Console.IsInputRedirected) Console.ReadKey();
                    return;
                }

                if (File.Exists(summerImg)) File.Delete(summerImg);
                File.Move(currentImg, summerImg);
                File.Move(winterImg, currentImg);

                // gamemod follows only when a parked winter copy exists; the same delete-then-park
                // order keeps File.Move from hitting an existing destination.
                if (File.Exists(winterMod))
                {
                    if (File.Exists(summerMod)) File.Delete(summerMod);
                    File.Move(currentMod, summerMod);
                    File.Move(winterMod, currentMod);
                }

                // Restoring the parked marker puts the plain wintercheck file back for winter.
                if (File.Exists(winterCheck))
                {
                    if (File.Exists(currentCheck)) File.Delete(currentCheck);
                    File.Move(winterCheck, currentCheck);
                }

                File.WriteAllText(seasonStateFile, "WINTER", Encoding.UTF8);

                Console.ForegroundColor = ConsoleColor.Cyan;
                Console.WriteLine("========================================================");
                Console.WriteLine("   [УСПЕШНО] Установлен сезон: ЗИМА!");
                Console.WriteLine("========================================================");
                Console.WriteLine("Все зимние текстуры включены.");
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.WriteLine("Кастомные машины, скины и маппинг сохранены.");
                Console.ResetColor();
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is printed, and execution falls through to the final
            // prompt; renames done before the failure are not rolled back.
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("[ОШИБКА ПРИ СМЕНЕ]: " + ex.Message);
            Console.ResetColor();
        }

        Console.WriteLine("\nНажмите любую клавишу для завершения...");
        if (!Console.IsInputRedirected)
        {
            Console.ReadKey();
        }
    }
}
