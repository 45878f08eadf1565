namespace OBDAVIA.Library
{
    using System;


    using Library.Data;

    using OBDAVIA.Utilities.ErrorHandling;
    using OBDAVIA.Utilities.Logging;

    /// <summary>
    /// Provides access to the data currently in the database: which lists of materials it contains.
    /// </summary>
    /// <remarks>The class is implemented as a singleton (an easy way to create a reference in
    /// the code and to use it).</remarks>
    public class MaterialMgr
    {
        // Singleton holder
        public static readonly MaterialMgr Instance = new MaterialMgr();

        /// <summary>
        /// Public, so code can still create separate managers that share no cache with Instance.
        /// </summary>
        public MaterialMgr()
        {
        }

        #region Events
        /// <summary>
        /// Occurs when the material type list is updated.
        /// </summary>
        public event EventHandler MaterialTypeListUpdatedEvent;

        /// <summary>
        /// Occurs when the material container list is updated.
        /// </summary>
        public event EventHandler MaterialContainerListUpdatedEvent;

        /// <summary>
        /// Occurs when the JobMaterialUseList is updated.
        /// </summary>
        public event EventHandler JobMaterialUseListUpdatedEvent;
        #endregion

        #region Private Members
        private MaterialTypeList materialTypes;
        private MaterialContainerList materialContainers;
        private JobMaterialUseList jobMaterialUseList;
        #endregion

        /// <summary>
        /// Gets the material types list.
        /// </summary>
        /// <value>The material types list.</value>
        public MaterialTypeList MaterialTypes
        {
            get
            {
                // Lazy load: the first read fetches from the database and every later read returns
                // the cached list.
                if (this.materialTypes == null)
                {
                    this.materialTypes = MaterialTypeList.GetMaterialTypes();
                }

                return this.materialTypes;
            }
        }

        /// <summary>
        /// Gets the material types.
        /// </summary>
        /// <param name="forceDatabaseGet">if set to <c>true</c> [force database get].</param>
        /// <returns>MaterialTypeList.</returns>
        public MaterialTypeList GetMaterialTypes(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
            {
                // Clearing the cache makes the next read of MaterialTypes fetch the list again.
                this.materialTypes = null;
            }

            return this.MaterialTypes;
        }

        /// <summary>
        /// Adds the material type.
        /// </summary>
        /// <param name="name">Name of the material type.</param>
        public MaterialType AddMaterialType(string name)
        {
            MaterialType materialType = new MaterialType(name);

            // The row is written first so the type carries its database ID before it joins the
            // list.
            materialType.MaterialTypeID = MaterialTypeDB.AddMaterialType(materialType);

            // Adding and saving the list also refreshes the cached list; Save returns a new list
            // instance, which replaces the cached one.
            this.MaterialTypes.Add(materialType);
            this.materialTypes = this.MaterialTypes.Save();
            return materialType;
        }

        /// <summary>
        /// Adds the empty material container.
        /// </summary>
        /// <returns>MaterialContainer.</returns>
        public MaterialContainer AddMaterialContainer()
        {
            MaterialContainer empty = MaterialContainer.NewMaterialContainer();

            // The new container is added to the cached list, which is loaded first if needed;
            // nothing reaches the database until SaveMaterialContainers runs.
            this.MaterialContainers.Add(empty);
            return empty;
        }

        /// <summary>
        /// Gets the material containers.
        /// </summary>
        /// <value>The material containers.</value>
        public MaterialContainerList MaterialContainers
        {

            get
            {
                if (this.materialContainers == null)
                {
                    this.materialContainers = MaterialContainerList.GetMaterialContainers();
                }

                return this.materialContainers;
            }
        }

        /// <summary>
        /// Gets the material containers.
        /// </summary>
        /// <param name="forceDatabaseGet">if set to <c>true</c> [force database get].</param>
        /// <returns>MaterialContainerList.</returns>
        public MaterialContainerList GetMaterialContainers(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
            {
                this.materialContainers = null;
            }

            return this.MaterialContainers;
        }

        /// <summary>
        /// Gets the job material uses.
        /// </summary>
        /// <value>The job material uses.</value>
        public JobMaterialUseList JobMaterialUses
        {
            get
            {
                if (this.jobMaterialUseList == null)
                {
                    this.jobMaterialUseList = JobMaterialUseList.GetAllJobMaterialUses();
                }

                return this.jobMaterialUseList;
            }
        }

        /// <summary>
        /// Gets the job material uses.
        /// </summary>
        /// <param name="forceDatabaseGet">if set to <c>true</c> [force database get].</param>
        /// <returns>JobMaterialUseList.</returns>
        public JobMaterialUseList GetJobMaterialUses(bool forceDatabaseGet)
        {
            if (forceDatabaseGet)
            {
                this.jobMaterialUseList = null;
            }

            return this.JobMaterialUses;
        }

        /// <summary>
        /// Returns the material type with the specified I.D..
        /// </summary>
        /// <param name="materialTypeID">The unique material type I.D.</param>
        /// <returns>A material type with the specified I.D.</returns>
        public MaterialType GetMaterialType(int materialTypeID)
        {
            // A linear scan of the cached list; the first match wins and null means nothing
            // matched.
            foreach (MaterialType mt in this.MaterialTypes)
            {
                if (mt.MaterialTypeID == materialTypeID)
                {
                    return mt;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the material type with the specified Material name..
        /// </summary>
        /// <param name="materialName">The material name.</param>
        /// <returns>A material type with the specified name.</returns>
        public MaterialType GetMaterialType(string materialName)
        {
            foreach (MaterialType mt in this.MaterialTypes)
            {
                // Names are compared with ordinal, case-sensitive string equality.
                if (mt.Name == materialName)
                {
                    return mt;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the material container.
        /// </summary>
        /// <param name="materialContainerID">The material container ID.</param>
        /// <returns>MaterialContainer.</returns>
        public MaterialContainer GetMaterialContainer(int materialContainerID)
        {
            foreach (MaterialContainer mh in this.MaterialContainers)
            {
                if (mh.MaterialContainerID == materialContainerID)
                {
                    return mh;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the material container.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="materialTypeID">The material type ID.</param>
        /// <param name="manufacturedDate">The manufactured date.</param>
        /// <returns>Material.</returns>
        public MaterialContainer GetMaterialContainer(string serialNumber, int materialTypeID, DateTime manufacturedDate)
        {
            foreach (MaterialContainer material in this.MaterialContainers)
            {
                // Dates are compared by calendar day only, so 10:00 and 15:30 on the same day
                // match. Exists passes the full date and time to the database instead.
                if (material.SerialNumber == serialNumber && material.MaterialTypeID == materialTypeID && material.ManufacturedDate.Date.CompareTo(manufacturedDate.Date) == 0)
                {
                    return material;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the job material use.
        /// </summary>
        /// <param name="jobMaterialUseID">The job material use ID.</param>
        /// <returns>JobMaterialUse.</returns>
        public JobMaterialUse GetJobMaterialUse(int jobMaterialUseID)
        {
            foreach (JobMaterialUse jobMaterialUse in this.JobMaterialUses)
            {
                if (jobMaterialUse.JobMaterialUseID == jobMaterialUseID)
                {
                    return jobMaterialUse;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the job material use.
        /// </summary>
        /// <param name="jobID">The job ID.</param>
        /// <param name="materialContainerID">The material container ID.</param>
        /// <returns>JobMaterialUse.</returns>
        public JobMaterialUse GetJobMaterialUse(int jobID, int materialContainerID)
        {
            foreach (JobMaterialUse jobMaterialUse in this.JobMaterialUses)
            {
                if (jobMaterialUse.JobID == jobID && jobMaterialUse.MaterialContainerID == materialContainerID)
                {
                    return jobMaterialUse;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the material types.
        /// </summary>
        public void SaveMaterialTypes()
        {
            try
            {
                // CSLA Save returns a new list instance, so the cache must be replaced with it. If
                // the list was never loaded, materialTypes is null and this throws.
                this.materialTypes = this.materialTypes.Save();
                this.RefreshMaterialTypes();
            }
            catch (Exception inner)
            {
                ExceptionManager.Publish(inner);
                // Rethrowing with "throw inner" resets the stack trace to this line.
                throw inner;
            }
        }

        /// <summary>
        /// Refresh material types.
        /// </summary>
        public void RefreshMaterialTypes()
        {
            if (this.MaterialTypeListUpdatedEvent != null)
            {
                this.MaterialTypeListUpdatedEvent(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Saves the material containers.
        /// </summary>
        public void SaveMaterialContainers()
        {
            try
            {
                // As with material types, the saved copy replaces the cache; a list that was never
                // loaded is null here.
                this.materialContainers = this.materialContainers.Save();
                this.RefreshMaterialContainers();
            }
            catch (Exception inner)
            {
                ExceptionManager.Publish(inner);
                throw inner;
            }
        }

        /// <summary>
        /// Refresh material containers.
        /// </summary>
        public void RefreshMaterialContainers()
        {
            if (this.MaterialContainerListUpdatedEvent != null)
            {
                this.MaterialContainerListUpdatedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds a job material use.
        /// </summary>
        /// <param name="jobID">The job ID.</param>
        /// <param name="materialContainerID">The material container ID.</param>
        /// <returns>JobMaterialUse.</returns>
        public JobMaterialUse AddJobMaterialUse(int jobID, int materialContainerID)
        {
            JobMaterialUse jobMaterialUse = new JobMaterialUse(jobID, materialContainerID);
            jobMaterialUse.JobMaterialUseID = JobMaterialUseDB.CreateJobMaterialUse(jobMaterialUse.JobID, jobMaterialUse.MaterialContainerID);

            this.JobMaterialUses.Add(jobMaterialUse);
            // Save returns a new list instance, which replaces the cached one.
            this.jobMaterialUseList = this.JobMaterialUses.Save();
            return jobMaterialUse;
        }

        /// <summary>
        /// Saves the job material users.
        /// </summary>
        public void SaveJobMaterialUsers()
        {
            try
            {
                // Unlike the other save methods, this reads through the property, so the list is
                // loaded first when empty; the returned copy replaces the cached one.
                this.jobMaterialUseList = this.JobMaterialUses.Save();
                this.RefreshJobMaterialUses();
            }
            catch (Exception inner)
            {
                ExceptionManager.Publish(inner);
                throw inner;
            }
        }

        /// <summary>
        /// Refresh job material users.
        /// </summary>
        public void RefreshJobMaterialUses()
        {
            if (this.JobMaterialUseListUpdatedEvent != null)
            {
                this.JobMaterialUseListUpdatedEvent(this, EventArgs.Empty);
            }
        }
    }
}
