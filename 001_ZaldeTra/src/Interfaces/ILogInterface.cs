/*
 * The platform logging contract, with one method per severity, each taking a tag and a message.
 */
namespace ZaldeTra.Interfaces
{
    public interface ILogInterface
    {
        void Debug(string tag, string message);
        void Error(string tag, string message);
        void Info(string tag, string message);
        void Verbose(string tag, string message);
        void Warn(string tag, string message);
    }
}
