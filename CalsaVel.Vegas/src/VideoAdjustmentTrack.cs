/*
 * A video track whose AddSelf creates an adjustment track through the project's COM object and
 * attaches a Composite envelope.
 */
namespace CalsaVel.Vegas
{
    public class VideoAdjustmentTrack : VideoTrack
    {
        public VideoAdjustmentTrack(Project project, int index, string name)
            : base(project, index, name)
        {
        }

        /// <summary>
        /// A track that is already valid is refused. The COM call may update addParams.index by
        /// ref, and that updated value is returned. Name is applied only after myTrackID holds the
        /// new ID.
        /// </summary>
        internal override int AddSelf()
        {
            if (IsValid())
            {
                throw new System.ApplicationException(Vegas.LRZ("errTrackAdded"));
            }

            uint addedID = 0;
            myProject.GetCOM().AddAdjustmentTrack(ref this.addParams.index, out addedID);
            myTrackID = addedID;

            if (addParams.name != null)
            {
                this.Name = addParams.name;
            }

            this.Envelopes.Add(new Envelope(EnvelopeType.Composite));
            return this.addParams.index;

        }

    }
}
