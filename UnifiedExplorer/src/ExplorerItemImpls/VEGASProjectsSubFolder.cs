using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class VEGASProjectsSubFolder : VEGASProjects
    {
        public override event EventHandler<UpdateViewInfo> UpdateViewEvent;

        public VEGASProjectsSubFolder(IContainer container, Guid parentGuid) : base(container, parentGuid)
        {
        }

        public override void Initialize()
        {
            m_hubContainerId = HubContainerId.VEGASProjectsSubFolder;
            m_itemIcon = VegasHubIcons.Instance.ProjectCollection;
            m_isRenamable = false;
            m_isDeletable = true;
            m_canCreate = false;
            m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["VegasHubButtons"] as DataTemplate);
        }

        protected override async Task MergeProject()
        {
            try
            {
                var projectPath = Vegas.Project.FilePath;
                var projectName = Path.GetFileNameWithoutExtension(projectPath);
                // Only the project whose file name (without extension) equals this folder's name
                // is merged; any other open project leaves the folder untouched.
                if (projectName != m_container?.Name)
                {
                    return;
                }

                // The child file list is fetched once and cached; later merges and ArchiveProject
                // reuse it until it is reset elsewhere.
                if (m_fileContainers == null)
                {
                    // Get all file containers in the VEGAS Projects folder = likely VEGAS Pro projects
                    m_fileContainers = await VegasHubUtils.RetrieveChildren(ContainerType.File, m_container.ContainerId);
                }

                // Collect the project file and all media files used in the project
                var localFiles = new List<string> { projectPath };

                foreach (var media in Vegas.Project.MediaPool)
                {
                    // Media present in the pool but unused on the timeline is left out, so only
                    // referenced files are uploaded.
                    if (media.UseCount > 0)
                    {
                        localFiles.Add(media.FilePath);
                    }
                }

                // Both merges run in sequence, and both run even if the first reports a change;
                // sync and refresh fire once if either changed anything.
                var hasOnlineMerged = await MergeNotOnline(localFiles);
                var hasLocalMerged = await MergeNotLocal(localFiles);

                if (hasOnlineMerged || hasLocalMerged)
                {
                    // Trigger sync
                    await HubIntegration.ServicesConnector.TriggerServiceExecution(ServiceType.Sync);

                    // Retrigger UI refresh
                    UpdateViewEvent?.Invoke(this, new UpdateViewInfo { Id = m_container.ContainerId });
                }
            }
            catch (Exception e)
            {
            }
        }

        private string GetProjectFilePath()
        {
            string result = null;
            try
            {
                // Matches the container whose file name (without extension) equals the folder name.
                var fileContainer = m_fileContainers?.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == m_container.Name);
                if (fileContainer != null)
                {
                    //Local or Merged can be true, so accept both.
                    if (fileContainer.StructureLocation == Location.Local || fileContainer.StructureLocation == Location.Merged)
                    {
                        //Content info list contains path of vegas project and all used files in the project
                        var contentInfos = fileContainer.ContentInfo.Where(info => info.ContentType == ContentType.File);

                        //The first path is the .veg project
                        var contentInfo = contentInfos.FirstOrDefault();

                        //fill up the information
                        result = contentInfo?.Uri;
                    }
                }

            }
            catch (Exception e)
            {
            }
            return result;
        }

        /// <summary>
        /// async void: callers cannot await or observe failures from the retrieval or the archive
        /// step.
        /// </summary>
        public async void ArchiveProject()
        {
            try
            {
            if (m_fileContainers == null)
            {
                // Get all file containers in the VEGAS Projects folder = likely VEGAS Pro projects
                m_fileContainers = await VegasHubUtils.RetrieveChildren(ContainerType.File, m_container.ContainerId);
            }

            // The path is null when no matching container exists, it is neither Local nor Merged,
            // or it has no file content entry.
            var archiveProject = new ArchiveProject(GetProjectFilePath());
            archiveProject.Apply();
            }
            catch (Exception e)
            {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.VegasHub, e.Message);
            }
        }
    }
}
