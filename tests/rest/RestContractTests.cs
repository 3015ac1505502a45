using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using com.ibm.team.apt.rest.dto;
using com.ibm.team.build.service.rest;
using com.ibm.team.process;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common.transport;
using Newtonsoft.Json;
using Xunit;

namespace Tests.rest
{
    public class RestContractTests
    {
        /// <summary>
        /// The server answers these methods with a bare JSON array; the envelope makes it an object
        /// whose key must be the wire name of the answer type's array member.
        /// </summary>
        [Fact]
        public void EnvelopedArrayAnswersReadIntoTheirAnswerType()
        {
            var methods = new[] { typeof(IBuildSystemRestService), typeof(IBuildResultContributionService) }
                .SelectMany(t => t.GetMethods())
                .Where(m => m.GetCustomAttribute<CustomEnvelopeAttribute>() != null).ToList();
            Assert.Equal(9, methods.Count);
            foreach (MethodInfo method in methods)
            {
                CustomEnvelopeAttribute envelope = method.GetCustomAttribute<CustomEnvelopeAttribute>();
                object answer = JsonConvert.DeserializeObject(envelope.Prefix + "[{\"itemId\":\"_a1\"},{}]" + envelope.Suffix, method.ReturnType);
                PropertyInfo array = method.ReturnType.GetProperties().Single(p => p.GetCustomAttribute<DataMemberAttribute>() != null);
                Assert.True(2 == ((Array)array.GetValue(answer)).Length, method.Name);
                Assert.EndsWith("." + method.ReturnType.Name + "\"", envelope.Prefix.Split(',')[0]);
            }
        }

        /// <summary>
        /// Process area answers carry members of every level of their contract (RepoItemDTO,
        /// ProcessAreaDTO, ProjectAreaDTO) under the server's names.
        /// </summary>
        [Fact]
        public void ProjectAreaAnswerReadsUnderServerNames()
        {
            ProjectAreaDTO area = JsonConvert.DeserializeObject<ProjectAreaDTO>(
                "{\"itemId\":\"_p1\",\"name\":\"Alpha\",\"archived\":true,\"members\":[{\"itemId\":\"_u1\",\"userId\":\"ann\"}],\"children\":[{\"name\":\"Team\"}]}");
            Assert.Equal("_p1", area.ItemId);
            Assert.Equal("Alpha", area.Name);
            Assert.True(area.Archived);
            Assert.Equal("ann", area.Members[0].UserId);
            Assert.Equal("Team", area.Children[0].Name);
        }

        /// <summary>
        /// A team member's work environment carries one workday entry per day of the week.
        /// </summary>
        [Fact]
        public void WorkEnvironmentReadsOneWorkdayPerDay()
        {
            TeamMemberWorkEnvironmentDTO environment = JsonConvert.DeserializeObject<TeamMemberWorkEnvironmentDTO>(
                "{\"contributor\":\"_u1\",\"workDays\":[{\"day\":1,\"workingTime\":28800000},{\"day\":2,\"workingTime\":14400000}]}");
            Assert.Equal(new long[] { 28800000, 14400000 }, environment.WorkDays.Select(d => d.WorkingTime));
        }
    }
}
