/*
 * Runs a semicolon-separated list of printer setup commands in a window, then exits. The
 * constructor redirects process-wide Console output into an in-memory buffer, and the Loaded event
 * starts RunProcessAsync. That method awaits each command in order through ProcessCommandAsync,
 * which picks a handler by prefix and runs it on the thread pool. The handlers install drivers and
 * printers through rundll32 printui, add or remove port monitors through winspool, and write or
 * delete port registry keys. When the list is done, the Spooler is restarted, the buffered log is
 * saved to a timestamped file under Logs, and the application shuts down.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using System.Net.Http;
using System.ServiceProcess;
using System.Windows.Media.Media3D;
using Microsoft.Win32;


namespace AzMailerInstaller.Windows
{
    public partial class Printer : Window
    {
        /// <summary>
        /// Collects everything written to Console once the constructor has redirected it; the
        /// finally block of RunProcessAsync saves its contents as the log file.
        /// </summary>
        StringBuilder logBuilder;
        /// <summary>
        /// Exists only so Console.SetOut has a TextWriter; a StringWriter writes straight into
        /// logBuilder, so the builder is complete when it is read.
        /// </summary>
        StringWriter stringWriter;
        /// <summary>
        /// The raw command list: commands separated by semicolons, each with its arguments in
        /// single quotes. It is set once by the constructor.
        /// </summary>
        private string _input = "";
        /// <summary>
        /// Console.SetOut is process-wide, so output from any code in the process lands in
        /// logBuilder from here on. No command runs until the Loaded handler fires.
        /// </summary>
        public Printer(string input)
        {
            InitializeComponent();

            // สร้าง StringBuilder ใหม่
            logBuilder = new StringBuilder();
            stringWriter = new StringWriter(logBuilder);
           // ตั้งค่า Console ให้ใช้ StringWriter
            Console.SetOut(stringWriter);


            _input = input;

            Loaded += Printer_Loaded;
        }
        private void Printer_Loaded(object sender, RoutedEventArgs e)
        {
            // Start the async operation
            RunProcessAsync();
        }
        /// <summary>
        /// Declared async void so the Loaded handler can start it without awaiting. On both success
        /// and error, the finally block saves the log and shuts the application down, so the window
        /// lives only as long as one run.
        /// </summary>
        private async void RunProcessAsync()
        {
            try
            {
               
                // Splitting is plain text splitting. For example, "add-printerdriver 'M'
                // 'C:\a.inf';close;" gives two entries, and the empty entry after the trailing
                // semicolon is dropped. A semicolon inside a quoted argument also splits. An entry
                // of only spaces is kept and later reaches the "Invalid operation" branch.
                string[] commands = _input.Split(';', StringSplitOptions.RemoveEmptyEntries);
               
                foreach (var command in commands)
                {
                    // A "close" entry is skipped, not dispatched, because the finally block closes
                    // the application anyway.
                    if (command.Trim().Equals("close", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    // Each command is awaited before the next one starts, so earlier commands such
                    // as add-printerport or add-printerdriver have finished before a later
                    // add-printer runs.
                    await ProcessCommandAsync(command.Trim());
                }

                // The restart runs once, after the loop completes. It runs on a worker thread
                // because each WaitForStatus can block for up to 30 seconds. It also runs when the
                // list was empty.
                bool Restart = await Task.Run(() => RestartSpoller());

                UpdateStatus("RestartSpoller: " + Restart);
            }
            catch (Exception ex)
            {
                // Exceptions that reach this point appear only on the status label. UpdateStatus
                // does not write to Console, so they are missing from the saved log.
                UpdateStatus("Error: " + ex.Message);
            }
            finally
            {

                // บันทึก Log
                string logFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                // Logs sits next to the executable, under the AppDomain base directory, and is
                // created on the first run.
                if (!System.IO.Directory.Exists(logFolder))
                {
                    System.IO.Directory.CreateDirectory(logFolder);
                }
                // Names have one-second resolution. Two runs that finish in the same second get
                // the same name, and the later WriteAllTextAsync replaces the earlier file.
                string logFileName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_log.txt";
                string logFilePath = System.IO.Path.Combine(logFolder, logFileName);


                
                // Written before the log text is taken, so the file ends with this marker.
                Console.WriteLine("End");
                // บันทึก Log
                await System.IO.File.WriteAllTextAsync(logFilePath, logBuilder.ToString());
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown();
                });
            }
        }

        /// <summary>
        /// Matches the command to a handler by a case-insensitive prefix and runs that handler on
        /// the thread pool. Each handler parses its own quoted arguments and returns a bool, which
        /// is shown only on the status label and is overwritten by the next status. Prefixes are
        /// tested with StartsWith, so add-printerdriver, add-printermonitor and add-printerport
        /// must be checked before add-printer, and delete-printermonitor and delete-printerport
        /// before delete-printer. Moving the shorter prefix up would send all of them to the
        /// shorter handler.
        /// </summary>
        private async Task ProcessCommandAsync(string input)
        {
            if (input.ToLower().StartsWith("add-printerdriver"))
            {
                UpdateStatus("Add-PrinterDriver start");

                bool addPrinterResult = await Task.Run(() => AddPrinterDriver(input));
                UpdateStatus("Add-PrinterDriver: " + addPrinterResult);

            }
            else if (input.ToLower().StartsWith("add-printermonitor"))
            {
                UpdateStatus("Add-PrinterMonitor start");
                bool printerMonitor = await Task.Run(() => AddMonitorwithDriver(input));
                UpdateStatus("Add-PrinterMonitor: " + printerMonitor);

            }
            else if (input.ToLower().StartsWith("delete-printermonitor"))
            {
                UpdateStatus("delete-printermonitor start");
                bool printerMonitor = await Task.Run(() => deleteprintermonitor(input));
                UpdateStatus("delete-printermonitor: " + printerMonitor);
            }
            else if (input.ToLower().StartsWith("add-printerport"))
            {
                UpdateStatus("AddPrinterPort start");
                bool AddPrinterPortR = await Task.Run(() => AddPrinterPort(input));
                UpdateStatus("AddPrinterPort: " + AddPrinterPortR);
            }
            else if (input.ToLower().StartsWith("delete-printerport"))
            {
                UpdateStatus("DeletePrinterPort start");
                bool DeletePrinterPortR = await Task.Run(() => DeletePrinterPort(input));
                UpdateStatus("DeletePrinterPort: " + DeletePrinterPortR);
            }

            else if (input.ToLower().StartsWith("add-printer"))
            {
                // Reached only after the longer add-printer prefixes did not match. For example,
                // "add-printer 'P' 'PORT1:' 'Drv'" lands here.
                UpdateStatus("InstallPrinter start");
                bool checkPrinter = await Task.Run(() => InstallPrinter(input));
                UpdateStatus("InstallPrinter: " + checkPrinter);


            }

            else if (input.ToLower().StartsWith("delete-printer"))
            {
                UpdateStatus("Delete-Printer start");
                bool deletePrinter = await Task.Run(() => DeletePrinter(input));

                UpdateStatus("Delete-Printer: " + deletePrinter);
            }

            else
            {
                // An unknown command is reported here, and the remaining commands in the list
                // still run.
                UpdateStatus("Invalid operation");
            }
        }

        /// <summary>
        /// Takes 'model' 'infPath' and ignores any further quoted values. It runs rundll32
        /// printui.dll,PrintUIEntry /ia, which installs the driver named by model from that INF
        /// file. Only an exit code of 0 counts as success. Double quotes are removed from both
        /// values so each one stays inside its quoted argument.
        /// </summary>
        static bool AddPrinterDriver(string input)
        {
            try
            {
                Console.WriteLine(input);

                // Each '...' pair is one match, and Groups[1] holds the text between the quotes.
                // For example, "add-printerdriver 'HP X' 'C:\d\x.inf'" gives model "HP X" and
                // infPath "C:\d\x.inf". A value cannot itself contain a single quote. All handlers
                // below use the same pattern.
                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count >= 2)
                {
                    string model = matches[0].Groups[1].Value;
                    string infPath = matches[1].Groups[1].Value;


                    // The INF file must exist on this machine and the model must not be blank;
                    // otherwise no process is started.
                    if (File.Exists(infPath) && model.Trim().Length > 0)
                    {
                        string arguments = $"printui.dll,PrintUIEntry /ia /f \"{infPath.Replace("\"", "")}\" /m \"{model.Replace("\"", "")}\"";
                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = "rundll32.exe",
                            Arguments = arguments,
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true // ซ่อนหน้าต่าง command prompt
                        };

                        using (Process process = Process.Start(startInfo))
                        {
                            process.WaitForExit();
                            string output = process.StandardOutput.ReadToEnd();
                            string error = process.StandardError.ReadToEnd();

                            // Success depends only on the rundll32 exit code. Captured stdout is
                            // logged on success and stderr on failure.
                            if (process.ExitCode == 0)
                            {
                                Console.WriteLine("Printer driver installed successfully.");
                                Console.WriteLine(output);
                                return true;
                            }
                            else
                            {
                                Console.WriteLine("Failed to install printer driver.");
                                Console.WriteLine("Error: " + error);
                                return false;
                            }
                        }


                    }
                    else
                    {
                        Console.WriteLine($"Invalid parameters: {model} , {infPath}");
                        return false;
                    }

                }
                else
                {
                    Console.WriteLine($"Invalid parameters matches.Count >= 2");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex);

                return false;
            }
        }


        /// <summary>
        /// Takes 'monitorName' 'mfilemonSource' 'mfilemonUISource'. It copies the two DLLs into
        /// System32 if they are not already there, then registers the port monitor through
        /// AddPrintMonitor. If a monitor with that name is already enumerated, it returns true
        /// without registering it again.
        /// </summary>
        private static bool AddMonitorwithDriver(string input)
        {
            try
            {
                Console.WriteLine("Input: " + input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count < 3)
                {
                    Console.WriteLine("Invalid parameters: matches.Count < 3");
                    return false;
                }

                string MonitorName = matches[0].Groups[1].Value;
                string mfilemonSourcePath = matches[1].Groups[1].Value;
                string mfilemonUISourcePath = matches[2].Groups[1].Value;


                // Path to the target directory
                string systemRoot = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                // The destination file names are fixed no matter how the source files are named.
                // AddPrintMonitor registers the monitor by the bare name mfilemon.dll.
                string mfilemonDestinationPath = Path.Combine(systemRoot, @"System32\mfilemon.dll");
                string mfilemonUIDestinationPath = Path.Combine(systemRoot, @"System32\mfilemonUI.dll");


                // EnsureDllExists checks for the destination itself as well; this outer check only
                // avoids its "already exists" log line.
                if (!File.Exists(mfilemonDestinationPath))
                {
                    EnsureDllExists(mfilemonDestinationPath, mfilemonSourcePath, "mfilemon.dll");
                }

                if (!File.Exists(mfilemonUIDestinationPath))
                {
                    EnsureDllExists(mfilemonUIDestinationPath, mfilemonUISourcePath, "mfilemonUI.dll");
                }
                // The name match is case-insensitive, so a monitor registered with different
                // casing counts as already present.
                if (PrinterMonitorChecker.MonitorExists(MonitorName))
                {
                    Console.WriteLine("Monitor  exists: " + MonitorName);
                    return true;
                }

                return AddPrintMonitor(MonitorName);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);

                return false;
            }
        }
        /// <summary>
        /// Returns true if the destination already exists or the copy succeeded. File.Copy is
        /// called without overwrite, and only when the destination is absent, so an existing DLL is
        /// never replaced. A copy exception, for example from lacking write access to System32, is
        /// logged and gives false.
        /// </summary>
        static bool EnsureDllExists(string destinationPath, string sourcePath, string dllName)
        {

            if (File.Exists(destinationPath))
            {
                Console.WriteLine($"{dllName} already exists at {destinationPath}");
                return true;
            }


            else if (File.Exists(sourcePath))
            {
                try
                {
                    File.Copy(sourcePath, destinationPath);
                    Console.WriteLine($"{dllName} copied to {destinationPath}");
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Failed to copy {dllName}: {ex.Message}");
                    return false;
                }
            }

            else
            {
                Console.WriteLine($"{dllName} not found at {sourcePath}");
                return false;
            }


        }

        /// <summary>
        /// Sequential layout with CharSet.Auto mirrors the winspool MONITOR_INFO_2: three string
        /// pointers, for the monitor name, the environment and the DLL name, marshalled as Unicode
        /// on Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct MONITOR_INFO_2
        {
            public String pName;
            public String pEnvironment;
            public String pDLLName;
        }


        /// <summary>
        /// With level 2, AddMonitor reads pMonitorInfo as a MONITOR_INFO_2, and a null pName
        /// targets the local machine.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool AddMonitor(string pName, int dwLevel, IntPtr pMonitorInfo);
        /// <summary>
        /// Copies a MONITOR_INFO_2 into unmanaged memory, calls AddMonitor, then frees the
        /// marshalled strings with DestroyStructure before freeing the block. That order matters,
        /// because the string pointers live inside the block. The DLL name is always mfilemon.dll,
        /// and a null environment means the current environment.
        /// </summary>
        private static bool AddPrintMonitor(string monitorName)
        {
            try
            {
                MONITOR_INFO_2 monitorInfo = new MONITOR_INFO_2
                {
                    pName = monitorName,
                    pEnvironment = null,
                    pDLLName = "mfilemon.dll"
                };

                // fDeleteOld is false because the block was just allocated and holds no strings to
                // free.
                IntPtr pMonitorInfo = Marshal.AllocHGlobal(Marshal.SizeOf(monitorInfo));
                Marshal.StructureToPtr(monitorInfo, pMonitorInfo, false);

                bool success = AddMonitor(null, 2, pMonitorInfo);
                // If AddMonitor threw, these frees would be skipped, because they are not in a
                // finally block.
                Marshal.DestroyStructure<MONITOR_INFO_2>(pMonitorInfo);
                Marshal.FreeHGlobal(pMonitorInfo);

                if (success)
                {
                    Console.WriteLine($"Monitor {monitorName} added successfully.");
                }
                else
                {
                    Console.WriteLine($"Failed to add monitor {monitorName}.");
                }
                return success;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error adding monitor {monitorName}: {ex.Message}");
                return false;
            }
        }


        /// <summary>
        /// Stops the Spooler unless it is already stopped or stopping, waits until it has stopped,
        /// then starts it. Each wait gives up after 30 seconds, and a timeout returns false like the
        /// other failures.
        /// </summary>
        public bool RestartSpoller()
        {
            try
            {
                // สร้าง ServiceController object สำหรับ Spooler
                using ServiceController sc = new ServiceController("Spooler");
                TimeSpan timeout = TimeSpan.FromSeconds(30);

                // ตรวจสอบสถานะของ service ถ้าไม่ใช่ Stopped ให้ Stop
                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                {
                    sc.Stop();
                }
                sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // สั่ง Start service
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, timeout);


                // Reached only after the service reports Running within the timeout.
                return true;
            }
            catch (InvalidOperationException ex)
            {
                // A missing Spooler service, or one that refuses to stop or start, surfaces as
                // InvalidOperationException. Each caught failure is logged in full and returned as
                // false rather than thrown.
                Console.WriteLine(ex);
                return false;
            }
            catch (Win32Exception ex)
            {
                Console.WriteLine(ex);

                return false;
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes the printer by the first quoted value. On success it also deletes the
        /// Print\Monitors subkey with that same name, when there is one; the removed printer
        /// alone counts as success.
        /// </summary>
        public static bool DeletePrinter(string input)
        {



            try
            {
                Console.WriteLine(input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count >= 1)
                {
                    string printerName = matches[0].Groups[1].Value;


                    // /dl deletes the local printer named by /n. Double quotes are stripped so the
                    // name stays a single argument.
                    var arguments = "printui.dll,PrintUIEntry /dl /n \"" + printerName.Replace("\"", "") + "\" ";

                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = "rundll32.exe",
                        Arguments = arguments,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = false
                    };

                    using (Process process = Process.Start(startInfo))
                    {
                        string output = process.StandardOutput.ReadToEnd();
                        string error = process.StandardError.ReadToEnd();
                        process.WaitForExit();

                        if (process.ExitCode == 0)
                        {
                            Console.WriteLine($"Printer '{printerName}' deleted successfully.");

                            string key = "SYSTEM\\CurrentControlSet\\Control\\Print\\Monitors";
                            // Opened writable because DeleteSubKeyTree needs write access on the
                            // parent key. A missing Monitors key still counts as success.
                            using (RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(key, true))
                            {
                                if (mainKey != null)
                                {
                                    using (RegistryKey subKey = mainKey.OpenSubKey(printerName))
                                    {
                                        if (subKey != null)
                                        {
                                            mainKey.DeleteSubKeyTree(printerName);
                                            Console.WriteLine($"Deleted registry key: {key}\\{printerName}");
                                            return true;
                                        }
                                        else
                                        {
                                            Console.WriteLine($"Printer key '{printerName}' does not exist.");
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    return true;
                                }

                            }


                        }

                        else
                        {
                            // Unlike the other handlers, failures here show a modal MessageBox
                            // from the worker thread. The command blocks until the box is
                            // dismissed, and the message is not written to the log.
                            System.Windows.MessageBox.Show($"Failed to delete printer '{printerName}'. Exit code: {process.ExitCode}");
                            return false;
                        }

                    }

                }
                else
                {
                    System.Windows.MessageBox.Show($"Invalid parameters matches.Count >= 2");
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("An error occurred: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Takes 'printerName' 'port' 'driverModel' and runs printui /if with /b for the printer
        /// name, /r for the port and /m for the driver model. It restarts the spooler first, so
        /// port keys that AddPrinterPort wrote only to the registry are read before the printer is
        /// created. Its success depends only on the rundll32 exit code.
        /// </summary>
        public bool InstallPrinter(string input)
        {
            RestartSpoller();
            try
            {
                Console.WriteLine(input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count >= 3)
                {
                    string printerName = matches[0].Groups[1].Value;
                    string printerPort = matches[1].Groups[1].Value;
                    string printerDriver = matches[2].Groups[1].Value;

                    // In this verbatim interpolated string each doubled quote produces one literal
                    // quote. For example, P, PORT1: and Drv give: printui.dll,PrintUIEntry /if /b
                    // "P"  /r "PORT1:" /m "Drv".
                    var arguments = $@"printui.dll,PrintUIEntry /if /b ""{printerName.Replace("\"", "")}""  /r ""{printerPort.Replace("\"", "")}"" /m ""{printerDriver.Replace("\"", "")}""";

                    Console.WriteLine("arguments: " + arguments);
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = "rundll32.exe",
                        Arguments = arguments,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true // ซ่อนหน้าต่าง command prompt
                    };


                    using (Process process = Process.Start(startInfo))
                    {
                        string output = process.StandardOutput.ReadToEnd();
                        string error = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        if (process.ExitCode == 0)
                        {
                            Console.WriteLine("Printer created successfully.");
                            if (!string.IsNullOrEmpty(output))
                            {
                                Console.WriteLine("Output: " + output);
                            }
                            return true;
                        }
                        else
                        {
                            Console.WriteLine("Failed to create printer.");
                            if (!string.IsNullOrEmpty(error))
                            {
                                Console.WriteLine("Error: " + error);
                            }
                            return false;
                        }
                    }
                }
                else
                {
                    Console.WriteLine($"Invalid parameters matches.Count >= 2");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Looks up installed port monitors by name with two EnumMonitors calls: one to get the
        /// needed byte size, one to fill a buffer of that size. It has its own MONITOR_INFO_2 and
        /// EnumMonitors declarations, separate from the outer class's.
        /// </summary>
        public static class PrinterMonitorChecker
        {
            private const int MonitorInfoLevel = 2; // Level 2 contains the monitor's name and driver

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            private struct MONITOR_INFO_2
            {
                public string pName;
                public string pEnvironment;
                public string pDLLName;
            }

            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern bool EnumMonitors(string pName, int Level, IntPtr pMonitors, int cbBuf, out int pcbNeeded, out int pcReturned);

            /// <summary>
            /// ตรวจสอบว่า Monitor ที่กำหนดมีอยู่ในระบบหรือไม่
            /// </summary>
            /// <param name="monitorName">ชื่อของ Monitor ที่ต้องการตรวจสอบ</param>
            /// <returns>True หาก Monitor มีอยู่, False หากไม่มี</returns>
            public static bool MonitorExists(string monitorName)
            {
                if (string.IsNullOrWhiteSpace(monitorName))
                {
                    throw new ArgumentException("Monitor name cannot be null or empty.", nameof(monitorName));
                }

                int bufferSize = 0;
                int numMonitors = 0;

                // เรียก EnumMonitors ครั้งแรกเพื่อกำหนดขนาด Buffer ที่ต้องการ
                EnumMonitors(null, MonitorInfoLevel, IntPtr.Zero, 0, out bufferSize, out numMonitors);

                // The sizing call passes no buffer, so it returns false and only fills bufferSize;
                // that is why its return value is not checked.
                if (bufferSize == 0)
                {
                    return false; // ไม่พบ Monitor ใดๆ
                }

                // bufferSize is in bytes. It covers the array of structs plus the strings they
                // point to, which EnumMonitors places in the same block, so every string stays
                // valid until FreeHGlobal.
                IntPtr buffer = Marshal.AllocHGlobal(bufferSize);

                try
                {
                    if (!EnumMonitors(null, MonitorInfoLevel, buffer, bufferSize, out bufferSize, out numMonitors))
                    {
                        // ไม่สามารถเรียก Monitor ได้ (อาจเกิดความผิดพลาด)
                        return false;
                    }

                    // ตรวจสอบชื่อ Monitor แต่ละรายการ
                    int structSize = Marshal.SizeOf<MONITOR_INFO_2>();
                    for (int i = 0; i < numMonitors; i++)
                    {
                        // The entries form a contiguous MONITOR_INFO_2 array at the start of the
                        // buffer, so entry i starts at i * structSize. For example, with 8-byte
                        // pointers structSize is 24 and entry 2 starts at byte 48.
                        MONITOR_INFO_2 info = Marshal.PtrToStructure<MONITOR_INFO_2>(IntPtr.Add(buffer, i * structSize));

                        if (string.Equals(info.pName, monitorName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true; // Monitor ที่กำหนดอยู่ในระบบ                          
                        }
                    }

                    return false; // ไม่พบ Monitor ที่ต้องการ
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer); // ปล่อยหน่วยความจำที่จอง
                }
            }
        }


        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool EnumMonitors(string pName, IntPtr pEnumMonitors, IntPtr pMonitor, int cbBuf, out int pcbNeeded, out int pcReturned);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool DeleteMonitor(string pName, string pEnvironment, string pMonitorName);
        /// <summary>
        /// Takes 'monitorName' and returns the DeleteMonitor result directly. A failed delete
        /// therefore logs nothing beyond the echoed input, and removing a monitor still in use is
        /// left to the spooler to refuse or accept.
        /// </summary>
        private static bool deleteprintermonitor(string input)
        {
            try
            {
                Console.WriteLine(input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count >= 1)
                {
                    if (matches[0] != null && matches[0].Groups[1] != null && matches[0].Groups[1].Value != null)
                    {
                        string monitorName = matches[0].Groups[1].Value;
                        // A blank or whitespace-only name is rejected before the spooler is
                        // called.
                        if (monitorName.Trim().Length > 0)
                        {
                            // Null server and environment target the local machine's default
                            // environment.
                            return DeleteMonitor(null, null, monitorName);
                        }
                        else
                        {
                            Console.WriteLine("DllPath.Trim().Length == 0");
                            return false;
                        }

                    }
                    else
                    {
                        Console.WriteLine("matches == null");
                        return false;
                    }


                }
                else
                {
                    Console.WriteLine("Invalid parameters deleteprintermonitor");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return false;
            }

        }

        /// <summary>
        /// Takes 'portName' 'monitor' by position, followed by optional 'filePattern' 'outputPath'
        /// 'overwrite' 'userCommand'; any value left out keeps its default below. It writes the
        /// monitor key, with Driver set to mfilemon.dll, and a port subkey directly under HKLM
        /// Print\Monitors. No spooler API is called, so the port takes effect on the next spooler
        /// restart: in add-printer or at the end of the run.
        /// </summary>
        private static bool AddPrinterPort(string input)
        {
            try
            {
                Console.WriteLine(input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                string portName = "";
                string monitor = "AzMailer";
                string filePattern = "file%.pdf";
                string dllDriver = "mfilemon.dll";
                string OutputPath = "";
                int Overwrite = 0;
                string UserCommand = "";


                RegistryKey key;
                if (matches.Count >= 2)
                {
                    if (matches[0] != null)
                    {
                        portName = matches[0].Groups[1].Value;
                    }
                    if (matches[1] != null)
                    {
                        monitor = matches[1].Groups[1].Value;
                    }
                    // For example, "'PDF1:' 'AzMailer' 'doc%.pdf'" gives three matches:
                    // filePattern becomes doc%.pdf, while OutputPath stays empty, Overwrite 0 and
                    // UserCommand empty.
                    if (matches.Count > 2)
                    {
                        filePattern = matches[2].Groups[1].Value;

                    }
                    if (matches.Count > 3)
                    {
                        OutputPath = matches[3].Groups[1].Value;


                    }
                    if (matches.Count > 4)
                    {
                        // A non-numeric value such as 'yes' becomes 0. Any parsed int is stored
                        // unchanged in the Overwrite DWORD.
                        Overwrite = int.TryParse(matches[4].Groups[1].Value, out int value) ? value : 0;

                    }
                    if (matches.Count > 5)
                    {
                        UserCommand = matches[5].Groups[1].Value;


                    }
                }
                else
                {
                    Console.WriteLine("Invalid parameters deleteprintermonitor");
                    return false;
                }
                // CreateSubKey opens the key if it already exists, so running again with the same
                // monitor rewrites Driver instead of failing. It needs write access to HKLM.
                key = Registry.LocalMachine.CreateSubKey($@"SYSTEM\CurrentControlSet\Control\Print\Monitors\{monitor}");
                key.SetValue(@"Driver", dllDriver, RegistryValueKind.String);
                key.Dispose();

                // The port subkey is created or reopened and every value is rewritten. Apart from
                // the four values taken from the arguments, each port gets the same fixed values,
                // including the AzMailer DWORD set to 1.
                key = Registry.LocalMachine.CreateSubKey($@"SYSTEM\CurrentControlSet\Control\Print\Monitors\{monitor}\" + portName);
                key.SetValue(@"Domain", ".", RegistryValueKind.String);
                key.SetValue(@"ExecPath", "", RegistryValueKind.String);
                key.SetValue(@"FilePattern", filePattern, RegistryValueKind.String);
                key.SetValue(@"HideProcess", 0, RegistryValueKind.DWord);
                key.SetValue(@"OutputPath", OutputPath, RegistryValueKind.String);
                key.SetValue(@"Overwrite", Overwrite, RegistryValueKind.DWord);
                key.SetValue(@"Password", new byte[6], RegistryValueKind.Binary);
                key.SetValue(@"PipeData", 1, RegistryValueKind.DWord);
                key.SetValue(@"User", "", RegistryValueKind.String);
                key.SetValue(@"UserCommand", UserCommand, RegistryValueKind.String);
                key.SetValue(@"WaitTermination", 0, RegistryValueKind.DWord);
                key.SetValue(@"WaitTimeout", 0, RegistryValueKind.DWord);
                key.SetValue(@"AzMailer", 1, RegistryValueKind.DWord);
                key.Dispose();


                Console.WriteLine($"Monitor {portName} added successfully.");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return false;
            }


        }

        /// <summary>
        /// Arguments are 'portName' 'monitor'. Deletes the port key that AddPrinterPort writes under
        /// the monitor key; the spooler restart at the end of the run drops the port.
        /// </summary>
        private static bool DeletePrinterPort(string input)
        {
            try
            {
                Console.WriteLine(input);

                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count < 2)
                {
                    Console.WriteLine("Invalid parameters: matches.Count < 2");
                    return false;
                }

                string portName = matches[0].Groups[1].Value;
                string monitor = matches[1].Groups[1].Value;
                // A blank port name would name the monitor key itself.
                if (portName.Trim().Length == 0)
                {
                    Console.WriteLine("portName.Trim().Length == 0");
                    return false;
                }

                string key = $@"SYSTEM\CurrentControlSet\Control\Print\Monitors\{monitor}";
                // The ?. operator makes portKey null when the monitor key is missing, so both
                // cases take the "does not exist" path. portKey is only used to test that the port
                // exists.
                using (RegistryKey monitorKey = Registry.LocalMachine.OpenSubKey(key, true))
                using (RegistryKey portKey = monitorKey?.OpenSubKey(portName))
                {
                    if (portKey == null)
                    {
                        Console.WriteLine($"Port key '{key}\\{portName}' does not exist.");
                        // A missing port key counts as failure, unlike DeletePrinter, which treats
                        // a missing monitor key as success.
                        return false;
                    }
                    monitorKey.DeleteSubKeyTree(portName);
                    Console.WriteLine($"Deleted registry key: {key}\\{portName}");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                return false;
            }
        }

        public static bool Update(string input)
        {
            try
            {
                string pattern = @"'([^']*)'";
                var matches = Regex.Matches(input, pattern);
                if (matches.Count >= 2)
                {
                    string ZipUrlpath = matches[0].Groups[1].Value.Trim();
                    string DirectoryPath = matches[1].Groups[1].Value.Trim();
                    string uniqueDirectoryPath = Path.Combine(DirectoryPath, DateTime.Now.ToString("yyyyMMddHHmmss"));
                    if (!Directory.Exists(uniqueDirectoryPath))
                    {
                        Directory.CreateDirectory(uniqueDirectoryPath);
                    }

                    Console.WriteLine("Update completed successfully.");
                    return true;
                }
                else
                {
                    Console.WriteLine($"Invalid parameters. matches.Count >= 2 expected.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex);
                Console.WriteLine("Press any key to exit");
                Console.ReadKey();

                return false;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke lets any thread call this and waits until the label is set. Each call
        /// replaces the previous text, so only the latest status stays visible.
        /// </summary>
        private void UpdateStatus(string message)
        {
            
            this.Dispatcher.Invoke(() => LbL_Status.Content = message);
        }
    }
}
