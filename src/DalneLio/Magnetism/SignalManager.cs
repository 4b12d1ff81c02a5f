/*
 * Holds the static signals through which components talk without direct references: senders call
 * Dispatch on one of these shared instances, and listeners added with AddListener receive the
 * typed arguments. Each field is created by its static initializer. In the shown code,
 * LightManager dispatches LightChangeSignal with an on/off flag and the fade time, and
 * LoadingManager listens to DataLoadedSignal to know when it may leave the loading screen.
 */
using UnityEngine;

namespace DalneLio.Magnetism
{
    public class SignalManager
    {
        public static Signal<int> SlideMapSignal = new Signal<int>();

        public static Signal<int> TouchMapIndexSignal = new Signal<int>();

        public static Signal<PlayMode> ExchangeModeSignal = new Signal<PlayMode>();

        public static Signal<int> EnterMapSignal = new Signal<int>();

        public static Signal CaptureFinishSignal = new Signal();

        public static Signal<int> ChangeMoneyNumSignal = new Signal<int>();

        public static Signal<int> ChangeHealthNumSignal = new Signal<int>();

        public static Signal<int> UnblockMapSignal = new Signal<int>();

        public static Signal DataLoadedSignal = new Signal();

        public static Signal<int> MenuPopUpSignal = new Signal<int>();

        public static Signal<Vector3, Gesture> SectionTouchSignal = new Signal<Vector3, Gesture>();

        public static Signal EndCountStartSignal = new Signal();

        public static Signal EndCountCancelSignal = new Signal();

        public static Signal EndCountFinishSignal = new Signal();

        public static Signal WinGameSignal = new Signal();

        public static Signal LoseGameSignal = new Signal();

        public static Signal<bool> InvincibleSignal = new Signal<bool>();

        public static Signal<bool, float> LightChangeSignal = new Signal<bool, float>();

        public static Signal RefreshMissionSignal = new Signal();
    }
}
