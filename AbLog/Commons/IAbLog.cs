using System;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        void Error(string message);
        void Error(Exception exception);
    }
}
