using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;

namespace PMSBL.Tests
{
    public class ProjectsTests
    {
        static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 10); }

        static ProjectSample NewSample(string name, int size, int needed)
        {
            return new ProjectSample { SampleName = name, SampleSize = size, NumberNeeded = needed, MarketId = 3, IsActive = true, CreatedBy = 7 };
        }

        /// <summary>Creates a live project with one sample through ProjectsAdd and returns it loaded back.</summary>
        internal static Project NewProject(string name, int samples = 1, int needed = 2, int groupId = 0, int marketId = 3)
        {
            Project p = new Project { ProjectName = name, MarketId = marketId, StatusID = 2, ProjectGroupID = groupId, UsersAllowAccess = "7", IsActive = true, CreatedBy = 7 };
            p.ProjectSample = Enumerable.Range(1, samples).Select(i => NewSample(name + "-S" + i, 10, needed)).ToList();
            int id = new ProjectManager().ProjectsAdd(p);
            Assert.True(id > 0);
            return new ProjectManager().ProjectGetByID(id);
        }

        [Fact]
        public void ProjectsAddSavesTheProjectWithItsSamplesAndGetByIDLoadsThem()
        {
            string name = Unique("Prj");
            Project loaded = NewProject(name, 2);
            Assert.Equal(name, loaded.ProjectName);
            Assert.Equal(2, loaded.StatusID);
            Assert.Equal(2, loaded.ProjectSample.Count);
            Assert.All(loaded.ProjectSample, s => Assert.Equal(loaded.ID, s.ProjectId));
            Assert.Equal(name + "-S1", loaded.ProjectSample[0].SampleName);

            List<Project> all = new ProjectManager().ProjectGetAll();
            Assert.Contains(all, p => p.ID == loaded.ID && p.ProjectSample.Count == 2);
            List<Project> filtered = new ProjectManager().ProjectGetAll(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("ProjectName", name) });
            Assert.Single(filtered);
            Assert.Null(filtered[0].ProjectSample);
        }
    }
}
