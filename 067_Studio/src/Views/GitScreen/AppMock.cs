/*
 * Opens the git launcher dialog, optionally pre-opening the repository that contains a given
 * folder, and prepares a folder as a repository that has at least one commit. Start and Init share
 * no state, but both use the application's main window as the owner of the dialogs and message
 * boxes they show.
 */
using SourceGit;
using SourceGit.Commands;
using SourceGit.Models;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using UI.Windows;

namespace Studio.Views.GitScreen
{
    internal static class AppMock
    {
        /// <summary>
        /// Ignore rules written to a new .gitignore only when the repository has no commits yet.
        /// </summary>
        static readonly IEnumerable<string> _gitIgnoreRules = new[] 
        {
            "~$*.evvivio"
        };

        static Window AssociatedWindow => Application.Current.MainWindow;

        internal static void Start(string catalog)
        {
            var window = new Launcher();
            window.Owner = AssociatedWindow;

            // The repository lookup runs only when preferences are ready and a folder is given;
            // otherwise the launcher opens with nothing pre-opened.
            if (Preference.Instance.IsReady && !string.IsNullOrEmpty(catalog))
            {
                Repository found = null;
                var root = new GetRepositoryRootPath(catalog).Result();
                if (root != null)
                {                  
                    var gitDir = new QueryGitDir(root).Result();
                    var info = new DirectoryInfo(root);
                    found = new Repository() { Path = info.FullName, GitDir = gitDir, Name = info.Name };
                }

                if (found != null)
                {
                    Watcher.Open(found);
                }
            }
            // ShowDialog blocks, so Start returns only after the launcher closes.
            window.ShowDialog();
        }

        public static RepositoryInitResult Init(string repositoryFullPath)
        {
            try
            {
                var repositoryRoot = new GetRepositoryRootPath(repositoryFullPath).Result();
                // No root means the folder is not inside a repository, so git init runs there; a
                // failed init returns Cancelled rather than Error.
                if (string.IsNullOrWhiteSpace(repositoryRoot))
                {
                    if (new Init(repositoryFullPath).Exec())
                    {
                        MessageBoxes.Show(AssociatedWindow, Studio.Views.GitScreen.Resources.Locales.SourceGitResources.GitScreen_Initial_RepoWithNoCommits,
                            Studio.Views.GitScreen.Resources.Locales.SourceGitResources.GitScreen_Initial_Warning, MessageBoxButton.OK);
                    }
                    else
                    {
                        return RepositoryInitResult.Cancelled;
                    }
                }

                var commits = new Commits(repositoryFullPath, "-1", true).Result().Count;
                // A count of zero, as right after a fresh init, triggers the initial commit.
                // WriteAllLines replaces any existing .gitignore, and then the whole folder is
                // staged.
                if (commits == 0)
                {
                    File.WriteAllLines(Path.Combine(repositoryFullPath, ".gitignore"), _gitIgnoreRules);
                    new Add(repositoryFullPath, new List<string>() { repositoryFullPath }).Exec();

                    if (!new Commit(repositoryFullPath, Studio.Views.GitScreen.Resources.Locales.SourceGitResources.GitScreen_Initial_InitCommitMessage, false).Exec())
                    {
                        return RepositoryInitResult.Error;
                    }
                }

                return RepositoryInitResult.Success;
            }
            catch (System.Exception)
            {
                return RepositoryInitResult.Error;
            }
        }
    }
}
