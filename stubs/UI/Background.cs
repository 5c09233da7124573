// Stand-in for the maker's background tasks and loading splash (LORVAVEX.EVRERA): a worker thread
// reports back through CLS_BackgroundCallBack, whose event runs on the UI thread.
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraSplashScreen;

namespace LORVAVEX.EVRERA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public object Obj { get; set; }
        public string MssgError { get; set; }
        public string StrValue { get; set; }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponse(CLS_BackgroundResponseInfo response) { Response = response; }
        public CLS_BackgroundResponseInfo Response { get; }
    }

    /// <summary>Made on the UI thread; FireEvent, called from the worker, raises GralCallBack on that thread, in order.</summary>
    public class CLS_BackgroundCallBack
    {
        readonly SynchronizationContext context = SynchronizationContext.Current;

        public Thread ThreadToRun { get; private set; }

        public event EventHandler<CLS_BackgroundResponse> GralCallBack;

        public void RunMethod(Thread thread)
        {
            ThreadToRun = thread;
            thread.IsBackground = true;
            thread.Start();
        }

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            CLS_BackgroundResponse e = new CLS_BackgroundResponse(info);
            if (context == null)
                GralCallBack?.Invoke(this, e);
            else
                context.Post(_ => GralCallBack?.Invoke(this, e), null);
        }
    }
}

namespace LORVAVEX.EVRERA.Controls
{
    /// <summary>A small window with a caption and a description over its owner, shown without blocking.</summary>
    public class CTRL_LoadingSplash
    {
        readonly SplashScreenManager manager;

        public CTRL_LoadingSplash(Form owner) { manager = new SplashScreenManager(owner, typeof(WaitForm), false, false); }

        public void Show(string caption, string description)
        {
            manager.ShowWaitForm();
            manager.SetWaitFormCaption(caption);
            manager.SetWaitFormDescription(description);
        }

        public void Hide() => manager.CloseWaitForm();
    }
}
