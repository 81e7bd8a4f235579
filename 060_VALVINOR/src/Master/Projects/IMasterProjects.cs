using VALVINOR.Master.Templates;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// Master projects Api contract
    /// </summary>
    public interface IMasterProjects : IMasterStatus
    {
        /// <summary>
        /// Get all projects info.
        /// </summary>
        Task<IReadOnlyList<IProjectInfo>> GetProjectsAsync(
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get project info by id.
        /// </summary>
        Task<IProjectInfo> GetProjectAsync(
            int projectId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get project file of the given version.
        /// </summary>
        Task<IProjectFileInfo> GetProjectFileInfoAsync(
            int projectId,
            string version,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Upload new version of an existing project.
        /// </summary>
        Task UploadProjectAsync(
            int projectId,
            string version,
            string entryPoint,
            string archiveFilePath,
            string description,
            string isActual,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Upload new project.
        /// </summary>
        Task UploadNewProject(
            string entryPoint,
            string name,
            string description,
            string version,
            string archiveFilePath,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get templates info by template type.
        /// </summary>
        Task<IReadOnlyList<ITemplateInfo>> GetTemplatesAsync(
            TemplateType projectTemplateType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Get template info by id.
        /// </summary>
        Task<ITemplateInfo> GetTemplateAsync(
            int templateId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Check that template exists.
        /// </summary>
        Task<bool> CheckTemplateExistAsync(
            int templateId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Upload new version of an existing template.
        /// </summary>
        Task UploadTemplateVersionAsync(
            string archivePath,
            int templateId,
            string filename,
            string version,
            string description,
            bool isActual,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Upload new template.
        /// </summary>
        Task UploadTemplateAsync(
            string archivePath,
            string fileName,
            string name,
            TemplateType templateType,
            string description,
            string version,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Download template file of the given version.
        /// </summary>
        Task<ITenplateFileInfo> DownloadTemplate(
            int templateId,
            string version,
            CancellationToken cancellationToken = default);
    }
}
