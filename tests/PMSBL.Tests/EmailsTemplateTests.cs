using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PMSBL.Entity;
using PMSBL.Manager;
using Xunit;
using static PMSBL.Tests.EmailsSupport;

namespace PMSBL.Tests
{
    public class EmailsTemplateTests
    {
        static EmailTemplate NewTemplate(string category = null, int? marketId = null)
        {
            string name = Unique("Template ");
            EmailTemplateManager manager = new EmailTemplateManager();
            Assert.True(manager.EmailTemplateSave(new EmailTemplate
            {
                TemplateName = name, Sender = "panel@pms.local", Subject = "Subject of " + name,
                Content = "<p>Dear #ToName#, " + name + "</p>", TextContent = "Dear #ToName#", Category = category,
                MarketId = marketId, IsActive = true
            }));
            return manager.GetEmailTemplate(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("TemplateName", name) }).Single();
        }

        [Fact]
        public void TemplatesAreSavedReadUpdatedAndDeleted()
        {
            EmailTemplateManager manager = new EmailTemplateManager();
            EmailTemplate template = NewTemplate();
            Assert.Equal("panel@pms.local", template.Sender);
            Assert.Contains(manager.GetEmailTemplate(), t => t.ID == template.ID);

            template.Subject = "Changed";
            Assert.True(manager.EmailTemplateSave(template));
            var byId = new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("ID", template.ID) };
            Assert.Equal("Changed", manager.GetEmailTemplate(byId).Single().Subject);

            Assert.True(manager.EmailTemplateDelete(template.ID));
            Assert.Null(manager.GetEmailTemplate(byId));
        }
    }
}
