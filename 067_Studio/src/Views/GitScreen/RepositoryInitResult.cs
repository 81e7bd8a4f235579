namespace Studio.Views.GitScreen
{
    /// <summary>How AppMock.Init left the project folder's repository.</summary>
    public enum RepositoryInitResult
    {
        Success,
        Cancelled,
        Error
    }
}
