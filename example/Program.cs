/*
 * Starts one of two camera viewers, chosen by the command-line arguments. "fisheye HOST" shows a
 * Windows Forms fisheye form, and "view HOST" shows a WPF window that hosts a UserView. Both paths
 * set up the control with the host, port 80, channel 1 and device type 2, then block in a message
 * loop until the window closes. Any other arguments print the usage text and return 2.
 */
using System;
using System.Windows.Forms;
using ASM970.monitor.ImageWindow;

namespace ASM970.monitor.ImageWindow.Example
{
    /// <summary>
    /// 使い方: fisheye HOST（魚眼クロップ位置フォーム） / view HOST（WPFの画像ウィンドウ、Windowsのみ）
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Both Windows Forms and WPF need their UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "fisheye")
            {
                return Fisheye(args[1]);
            }
            if (args.Length == 2 && args[0] == "view")
            {
                return View(args[1]);
            }
            Console.Error.WriteLine("usage: ASM970.monitor.ImageWindow.Example.exe fisheye HOST | view HOST");
            return 2;
        }

        static int Fisheye(string host)
        {
            FisheyeControlWF form = new FisheyeControlWF();
            int ret = form.setPSAPI(new FisheyeControlWF.PSAPISettings
            {
                IPAddr = host,
                HttpPort = 80,
                DispCH = 1,
                DeviceType = 2,
                StreamNumber = 1,
                JPEGResolution = 640,
            });
            // A nonzero result ends the program with exit code 1, and the form is never shown.
            if (ret != 0)
            {
                Console.WriteLine("setPSAPI: " + ret);
                return 1;
            }

            form.FisheyeControlMode = 2;
            form.CropPosChange += (sender, e) =>
            {
                // Each crop change prints positions for ids 1 to 4, passing 640 and 480.
                for (int id = 1; id <= 4; id++)
                {
                    int x, y;
                    form.GetCropPos(id, out x, out y, 640, 480);
                    Console.WriteLine("crop " + id + ": " + x + "," + y);
                }
            };
            form.ErrorOccurred += (sender, e) => Console.WriteLine("error: the camera could not be opened or played");
            form.ClosingFisheControl += (sender, e) => Console.WriteLine("closed");
            // This blocks until the form closes, and the exit code is 0 even after ErrorOccurred.
            Application.Run(form);
            return 0;
        }

        // WPF: runs on Windows only.
        static int View(string host)
        {
            UserView view = new UserView(1);
            view.m_CaltureName = System.Globalization.CultureInfo.CurrentCulture.Name;
            view.setPSAPIInstance();
            view.setPSAPI(new ClsPSAPISetting { IPAddress = host, PortNo = 80, USRName = "", PassWD = "", CHNo = 1, DeviceType = 2 });
            // The results of Open and PlayLive are only printed, so the window opens even when
            // they fail.
            Console.WriteLine("Open: " + view.Open());
            Console.WriteLine("PlayLive: " + view.PlayLive(1, 0));
            new System.Windows.Application().Run(new System.Windows.Window { Title = host, Content = view, Width = 640, Height = 520 });
            return 0;
        }
    }
}
