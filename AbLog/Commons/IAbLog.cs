using System;

namespace AbLog.Commons.Interfaces
{
    public interface IAbLog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(Exception exception);
    }
}
