/*
 * Runs a function on a new thread and keeps its result; IsDone is guarded by a lock so it can be
 * polled from another thread while the job runs.
 */
using System; using System.Collections; using System.Collections.Generic; using System.Threading;

public class ThreadedJob<T> {

    Func<T> action;
    T actionResult;

    object locker = new object();
    Thread thread;

    public ThreadedJob(Func<T> action)
    {
        this.action = action;
    }

    public bool IsDone {
        get {
            bool tmp;
            lock (locker) {
                tmp = _isDone;
            }
            return tmp;
        }
        set {
            lock (locker) {
                _isDone = value;
            }
        }
    }

    bool _isDone;

    public virtual void Start()
    {
        thread = new Thread(Run);
        thread.Start();
    }

    public virtual void Abort()
    {
        thread.Abort();
    }

    void Run()
    {
        actionResult = action();
        // Set only after the result is stored, so a caller that sees IsDone true reads the
        // finished result.
        IsDone = true;
    }

    T GetResult()
    {
        if (!IsDone)
        {
            throw new Exception("Récupération du résultat d'un thread non terminé");
        }

        return actionResult;
    }
}
