/*
 * Polls every five seconds on the dispatcher of the thread that created the checker. On each tick
 * it compares the serial of the attached hardware key with the verified serial stored in the
 * registry, and clears that entry when the key has changed or cannot be read. Start and Stop only
 * switch the timer on and off; the registry helper's path is read from configuration when the
 * checker is constructed.
 */
using System;
using System.Windows.Threading;
using Evdetec.ED.Main.Models;
using Evdetec.UIShared;

namespace Evdetec.ED.Main.Helpers
{
    public class HardwareExistenceChecker
    {
        private readonly DispatcherTimer _dispatcherTimer;

        public HardwareExistenceChecker()
        {
            _dispatcherTimer = new DispatcherTimer
            {
                // Интервал в 5 секунд
                Interval = new TimeSpan(0, 0, 5)
            };

            _dispatcherTimer.Tick += DispatcherTimerOnTick;
        }

        /// <summary>
        /// Запустить слежение за ключом.
        /// </summary>
        public void Start()
        {
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Остановить слежение за ключом.
        /// </summary>
        public void Stop()
        {
            _dispatcherTimer.Stop();
        }

        private readonly RegisterHelper _registerHelper = new RegisterHelper(ApplicationConfiguration.Default.RegKeyPath);

        private void DispatcherTimerOnTick(object sender, EventArgs eventArgs)
        {
            // A new manager is created on every tick, so no hardware state is kept between polls.
            var manager = new HardwareManager();


            var verifiedSerial = _registerHelper.GetVerifiedHardwareKey();

            if (string.IsNullOrEmpty(verifiedSerial))
            {
                // When no verified serial is stored there is nothing to clear, so the hardware is
                // not queried at all.
                return;
            }
            try
            {
                Key hardwareKey = manager.GetHardwareKey();

                // Если ключ сменился, сбросить проверенный ключ в реестре

                if (hardwareKey.Serial != verifiedSerial)
                {
                    this._registerHelper.ClearVerifiedHardwareKey();
                }
            }
            catch (Exception)
            {
                // Any failure to read the key, such as a removed device, is handled like a changed
                // key.
                _registerHelper.ClearVerifiedHardwareKey();
            }
        }
    }
}
