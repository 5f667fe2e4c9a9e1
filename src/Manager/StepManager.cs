/*
 * Builds the fixed list of six wizard steps shown while a campaign is set up, choosing the list by
 * campaign type. GetStepListByCampaignTypeId maps a numeric type to one of five builder methods.
 * Each builder creates a fresh list on every call, so a caller can mark CompletionStatus on its
 * copy without affecting other callers. Every step pairs an ID and name with a selected and an
 * unselected image path and the name of the panel control it belongs to. The lists share steps 1
 * and 3 to 6 and differ only in step 2.
 */
#region Namespaces

using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;

using PMSBL.Entity;

#endregion Namespaces

namespace PMSBL.Manager
{
    /// <summary>
    /// Holds no state: every method builds its result from literals, so instances can be created
    /// and discarded freely.
    /// </summary>
    public class StepManager
    {
        #region Methods

        /// <summary>
        /// This method will return profiler steps for campaign.
        /// </summary>
        /// <returns></returns>
        public List<Step> GetPBPopUpProfilerStep()
        {
            //// PB steps
            List<Step> steps = new List<Step> {
                new Step{ID=1, Name="Basic Details",
                    SelectedUrl="~/Images/1.gif", UnSelectedUrl="~/Images/1g.gif", CompletionStatus=false, ControlName="pnlCampaignCreation"},
                new Step{ID=2, Name="Q-Setup",
                    SelectedUrl="~/Images/2.gif", UnSelectedUrl="~/Images/2g.gif", CompletionStatus=false, ControlName="pnlContent"},
                new Step{ID=3, Name="Generate Link",
                    SelectedUrl="~/Images/3.gif", UnSelectedUrl="~/Images/3g.gif", CompletionStatus=false, ControlName="pnlLinkGeneration"},
                new Step{ID=4, Name="Pixel Code Setup",
                    SelectedUrl="~/Images/4.gif", UnSelectedUrl="~/Images/4g.gif", CompletionStatus=false, ControlName="pnlPixelCode"},
                new Step{ID=5, Name="Test",
                    SelectedUrl="~/Images/5.gif", UnSelectedUrl="~/Images/5g.gif", CompletionStatus=false, ControlName="pnlTesting"},
                new Step{ID=6, Name="Publish",
                    SelectedUrl="~/Images/6.gif", UnSelectedUrl="~/Images/6g.gif", CompletionStatus=false, ControlName="pnlPublish"}
                };
            // Every step starts with CompletionStatus false, and images follow N.gif for the
            // selected state and Ng.gif for the unselected one, where N is the step ID. This list
            // has the same content as the panel building and RS internal lists and is returned for
            // campaign type 6.
            return steps;
        }

        /// <summary>
        /// This method will return panel building steps for campaign.
        /// </summary>
        /// <returns></returns>
        public List<Step> GetPBPanelBuildingStep()
        {
            //// PB steps
            List<Step> steps = new List<Step> {
                new Step{ID=1, Name="Basic Details",
                    SelectedUrl="~/Images/1.gif", UnSelectedUrl="~/Images/1g.gif", CompletionStatus=false, ControlName="pnlCampaignCreation"},
                new Step{ID=2, Name="Q-Setup",
                    SelectedUrl="~/Images/2.gif", UnSelectedUrl="~/Images/2g.gif", CompletionStatus=false, ControlName="pnlContent"},
                new Step{ID=3, Name="Generate Link",
                    SelectedUrl="~/Images/3.gif", UnSelectedUrl="~/Images/3g.gif", CompletionStatus=false, ControlName="pnlLinkGeneration"},
                new Step{ID=4, Name="Pixel Code Setup",
                    SelectedUrl="~/Images/4.gif", UnSelectedUrl="~/Images/4g.gif", CompletionStatus=false, ControlName="pnlPixelCode"},
                new Step{ID=5, Name="Test",
                    SelectedUrl="~/Images/5.gif", UnSelectedUrl="~/Images/5g.gif", CompletionStatus=false, ControlName="pnlTesting"},
                new Step{ID=6, Name="Publish",
                    SelectedUrl="~/Images/6.gif", UnSelectedUrl="~/Images/6g.gif", CompletionStatus=false, ControlName="pnlPublish"}
                };
            // Returned for campaign types 1 and 5; its step 2 is Q-Setup, bound to pnlContent.
            return steps;
        }

        /// <summary>
        /// This method will return steps for campaign with custom panel
        /// </summary>
        /// <returns></returns>
        public List<Step> GetPBCustomPanelStep()
        {
            //// PB steps
            List<Step> steps = new List<Step> {
                new Step{ID=1, Name="Basic Details",
                    SelectedUrl="~/Images/1.gif", UnSelectedUrl="~/Images/1g.gif", CompletionStatus=false, ControlName="pnlCampaignCreation"},
                new Step{ID=2, Name="Client Link",
                    SelectedUrl="~/Images/2.gif", UnSelectedUrl="~/Images/2g.gif", CompletionStatus=false, ControlName="pnlClientLink"},
                new Step{ID=3, Name="Generate Link",
                    SelectedUrl="~/Images/3.gif", UnSelectedUrl="~/Images/3g.gif", CompletionStatus=false, ControlName="pnlLinkGeneration"},
                new Step{ID=4, Name="Pixel Code Setup",
                    SelectedUrl="~/Images/4.gif", UnSelectedUrl="~/Images/4g.gif", CompletionStatus=false, ControlName="pnlPixelCode"},
                new Step{ID=5, Name="Test",
                    SelectedUrl="~/Images/5.gif", UnSelectedUrl="~/Images/5g.gif", CompletionStatus=false, ControlName="pnlTesting"},
                new Step{ID=6, Name="Publish",
                    SelectedUrl="~/Images/6.gif", UnSelectedUrl="~/Images/6g.gif", CompletionStatus=false, ControlName="pnlPublish"}
                };
            // Differs from the panel building list only at step 2, which is Client Link bound to
            // pnlClientLink; returned for campaign type 4.
            return steps;
        }

        /// <summary>
        /// This method will return RS Internal campaign steps
        /// </summary>
        /// <returns></returns>
        public List<Step> GetPBRiverSamplingInternalStep()
        {
            //// PB steps
            List<Step> steps = new List<Step> {
                new Step{ID=1, Name="Basic Details",
                    SelectedUrl="~/Images/1.gif", UnSelectedUrl="~/Images/1g.gif", CompletionStatus=false, ControlName="pnlCampaignCreation"},
                new Step{ID=2, Name="Q-Setup",
                    SelectedUrl="~/Images/2.gif", UnSelectedUrl="~/Images/2g.gif", CompletionStatus=false, ControlName="pnlContent"},
                new Step{ID=3, Name="Generate Link",
                    SelectedUrl="~/Images/3.gif", UnSelectedUrl="~/Images/3g.gif", CompletionStatus=false, ControlName="pnlLinkGeneration"},
                new Step{ID=4, Name="Pixel Code Setup",
                    SelectedUrl="~/Images/4.gif", UnSelectedUrl="~/Images/4g.gif", CompletionStatus=false, ControlName="pnlPixelCode"},
                new Step{ID=5, Name="Test",
                    SelectedUrl="~/Images/5.gif", UnSelectedUrl="~/Images/5g.gif", CompletionStatus=false, ControlName="pnlTesting"},
                new Step{ID=6, Name="Publish",
                    SelectedUrl="~/Images/6.gif", UnSelectedUrl="~/Images/6g.gif", CompletionStatus=false, ControlName="pnlPublish"}
                };
            // Same content as the panel building list, including Q-Setup at step 2; returned for
            // campaign type 2.
            return steps;
        }

        /// <summary>
        /// This method will return RS External campaign steps
        /// </summary>
        /// <returns></returns>
        public List<Step> GetPBRiverSamplingExternalStep()
        {
            //// PB steps
            List<Step> steps = new List<Step> {
                new Step{ID=1, Name="Basic Details",
                    SelectedUrl="~/Images/1.gif", UnSelectedUrl="~/Images/1g.gif", CompletionStatus=false, ControlName="pnlCampaignCreation"},
                new Step{ID=2, Name="Prescreener URL",
                    SelectedUrl="~/Images/2.gif", UnSelectedUrl="~/Images/2g.gif", CompletionStatus=false, ControlName="pnlPreScreenUrl"},
                new Step{ID=3, Name="Generate Link",
                    SelectedUrl="~/Images/3.gif", UnSelectedUrl="~/Images/3g.gif", CompletionStatus=false, ControlName="pnlLinkGeneration"},
                new Step{ID=4, Name="Pixel Code Setup",
                    SelectedUrl="~/Images/4.gif", UnSelectedUrl="~/Images/4g.gif", CompletionStatus=false, ControlName="pnlPixelCode"},
                new Step{ID=5, Name="Test",
                    SelectedUrl="~/Images/5.gif", UnSelectedUrl="~/Images/5g.gif", CompletionStatus=false, ControlName="pnlTesting"},
                new Step{ID=6, Name="Publish",
                    SelectedUrl="~/Images/6.gif", UnSelectedUrl="~/Images/6g.gif", CompletionStatus=false, ControlName="pnlPublish"}
                };
            // Step 2 here is Prescreener URL bound to pnlPreScreenUrl, the only change from the
            // panel building list; returned for campaign type 3.
            return steps;
        }

        /// <summary>
        /// This method will return step uesed for campaign type.
        /// </summary>
        /// <param name="CampaignTypeId"></param>
        public List<Step> GetStepListByCampaignTypeId(int CampaignTypeId)
        {
            // Types map as follows: 1 and 5 give the panel building list, 2 RS internal, 3 RS
            // external, 4 custom panel and 6 pop-up profiler. For example, type 5 returns the same
            // six steps as type 1, and type 2 yields steps with the same names and controls.
            if (CampaignTypeId == 1)
            {
                //// call PB steps
                return GetPBPanelBuildingStep();
            }
            else if (CampaignTypeId == 2)
            {
                //// Get RS Internal steps
                return GetPBRiverSamplingInternalStep();
            }
            else if (CampaignTypeId == 3)
            {
                /// Get RS External steps
                return GetPBRiverSamplingExternalStep();
            }
            else if (CampaignTypeId == 4)
            {
                //// Call Panel custom steps
                return GetPBCustomPanelStep();
            }
            else if (CampaignTypeId == 5)
            {
                //// call PB steps
                return GetPBPanelBuildingStep();
            }
            else if (CampaignTypeId == 6)
            {
                //// call Pop Up Profiler steps
                return GetPBPopUpProfilerStep();
            }
            // Any other value, such as 0 or 7, yields null rather than an empty list, so callers
            // must check for null before iterating.
            return null;
        }

        #endregion Methods
    }
}
