using System;
using System.Runtime.InteropServices;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// Represents a collection of Renderers.
	/// </summary>
	public class Renderers : BaseList<Renderer>
    {
        #region Constructor

        /// <summary>
        /// Constructs a new Renderer querying the underlying renderer com object.
        /// </summary>
        /// <param name="project">Project.</param>
        internal Renderers(Project project)
        {
            // Both start as null so the finally block can tell whether the enumerator was ever
            // created.
            IRendererEnumCOM enumCOM = null;
            IRendererLoadCOM loadCOM = null;
            try
            {
                project.GetVegasCOM().LogEvent("Renderers:  CreateRendererEnumCOM ");
                project.GetVegasCOM().CreateRendererEnumCOM(out enumCOM);
                project.GetVegasCOM().LogEvent("Renderers:  CreateRendererLoadCOM ");
                project.GetVegasCOM().CreateRendererLoadCOM(out loadCOM);

                uint rendererID;
                Guid classID;
                string rendererName;
                string rendererPath;
                uint rendererFlags;
                // Enumeration stops at the first nonzero return from GetNextInfo. The loop index
                // is passed in as the position to query.
                for (int index = 0; 0 == enumCOM.GetNextInfo(index, out rendererID, out classID, out rendererName, out rendererPath, out rendererFlags); ++index)
                {
                    project.GetVegasCOM().LogEvent("Renderers:  Enum..." + classID.ToString());

                    // An entry without a class ID, name or path is skipped before any Renderer is
                    // built. Nothing is logged as failed for it.
                    if (Guid.Empty == classID || string.IsNullOrEmpty(rendererName) || string.IsNullOrEmpty(rendererPath))
                        continue;

                    Renderer renderer = new Renderer(project, rendererID, classID, rendererName, rendererPath, rendererFlags);
                    project.GetVegasCOM().LogEvent("Renderers:  Create Renderer " + classID.ToString() + " Name: " + rendererName);

                    // The && short-circuits, so LoadRenderer is only called for renderers that
                    // offer at least one template. A return of 0 counts as loaded. Any other value
                    // leaves the renderer out and logs a failure.
                    if (IsValidRenderer(renderer) && 0 == loadCOM.LoadRenderer(classID))
                    {
						project.GetVegasCOM().LogEvent("Renderers:  Add Renderer " + classID.ToString());
						myInternalList.Add(renderer);
					}
					else
					{
						project.GetVegasCOM().LogEvent("Renderers:  FAILED TO LOAD RENDERER " + classID.ToString());
					}
				}
            }
            finally
            {
                // The enumerator is detached even when creation or enumeration throws.
                if (null != enumCOM)
                    enumCOM.Detach();
            }
        }
        #endregion
        #region BaseList<T> overrides

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		/// <returns>The number of renderers supported.</returns>
		protected override int GetCount()
		{
			return myInternalList.Count;
		}

		/// <summary>
		/// Retrieves the item at the given index.
		/// </summary>
		/// <param name="index">The index of the desired item.</param>
		/// <returns>The desired Renderer.</returns>
		protected override Renderer GetItem(int index)
		{
			return myInternalList[index];
		}

		/// <summary>
		/// Gets whether this collection is of a fixed size.
		/// </summary>
		/// <returns>Always returns true.</returns>
		public override bool IsFixedSize
		{
			// The list is only filled in the constructor. Callers cannot add or remove renderers.
			get { return true; }
		}

		/// <summary>
		/// Gets whether this collection is read-only.
		/// </summary>
		/// <returns>Always returns true.</returns>
		public override bool IsReadOnly
		{
			get { return true; }
		}
		#endregion
		#region Public
		
        /// <summary>
        /// Finds the (first) renderer with the given name.
        /// </summary>
        public Renderer FindByName(string rendererName)
        {
            if (null == rendererName)
                return null;

			foreach (Renderer renderer in myInternalList)
			{
				// This uses string.Equals, which is ordinal and case-sensitive. When names repeat,
				// the earliest renderer in enumeration order wins.
				if (rendererName.Equals(renderer.Name))
                    return renderer;
			}

			return null;
        }

        /// <summary>
        /// Find renderer by class ID.
        /// </summary>
        /// <param name="classID"></param>
        /// <returns></returns>
        public Renderer FindByClassID(Guid classID) 
        {
            foreach(Renderer renderer in myInternalList) 
            {
                // The result is null when nothing matches. Guid.Empty never matches, because such
                // entries were skipped when the list was built.
                if (renderer.ClassID == classID)
                    return renderer;
            }
            return null;
        }

        /// <summary>
        /// Find renderer by instance ID.
        /// </summary>
        /// <param name="rendererID"></param>
        /// <returns>The renderer or invalid renderer reference.</returns>
        public Renderer FindByRendererID(uint rendererID) 
        {
            foreach(Renderer renderer in myInternalList) 
            {
                // IDs come from the enumeration and are compared as given. The result is null when
                // no renderer has that ID.
                if (renderer.ID == rendererID)
                    return renderer;
            }
            return null;
        }
        #endregion
        #region Private
        /// <summary>
        /// Check renderer is valid.
        /// </summary>
        /// <param name="renderer"></param>
        /// <returns></returns>
        private bool IsValidRenderer(Renderer renderer)
        {
            bool isValid = false;
            // A renderer with zero templates is treated as unusable and excluded from the
            // collection.
            int templateCount = renderer.TemplateCount();
            if (templateCount > 0)
            {
                isValid = true;
            }
            return isValid;
        }
        #endregion

        #region Variables
		/// <summary>
		/// The collection of renderers.
		/// </summary>
		private System.Collections.Generic.List<Renderer> myInternalList = new System.Collections.Generic.List<Renderer>();
		#endregion
    }	
}
