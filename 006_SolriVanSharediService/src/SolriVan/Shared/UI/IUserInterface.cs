namespace SolriVan.Shared.UI
    {
    /// <summary>
    /// Lets work report that it is busy responding to the user, and exposes the errors collected
    /// along the way.
    /// </summary>
    public interface IUserInterface
        {
        void RespondingToUser();
        bool IsResponding();
        void DoneResponding();
        IError GetErrors();
        void DumpError();
        }
    }
