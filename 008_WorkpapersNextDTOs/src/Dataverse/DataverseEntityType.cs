namespace Workpapers.Next.DTOs.Dataverse
{
    /// <summary>
    /// Corresponds to the Dataverse Tables
    /// </summary>
    public enum DataverseEntityType
    {
        /// <summary>
        /// Dataverse aw_group
        /// </summary>
        ClientGroup = 1,

        /// <summary>
        /// Dataverse aw_client
        /// </summary>
        Client = 2,

        /// <summary>
        /// Dataverse aw_client_contact
        /// </summary>
        Contact = 3,

        /// <summary>
        /// Dataverse aw_office
        /// </summary>
        Office = 4,

        /// <summary>
        /// Dataverse systemuser
        /// </summary>
        User = 5,

        /// <summary>
        /// Smart Workpapers Only
        /// Dataverse aw_job
        /// </summary>
        Job = 50,

        /// <summary>
        /// Smart Workpapers Only
        /// Dataverse aw_jobtype
        /// </summary>
        JobType = 51,

        /// <summary>
        /// Smart Workpapers Only
        /// Dataverse aw_jobstatus
        /// </summary>
        JobStatus = 52,

        /// <summary>
        /// Smart Workpapers Only
        /// Dataverse aw_deliverable
        /// </summary>
        Deliverable = 61,

        /// <summary>
        /// Smart Workpapers Only
        /// Dataverse aw_deliverable_type_definition
        /// </summary>
        DeliverableType = 62
    }
}
