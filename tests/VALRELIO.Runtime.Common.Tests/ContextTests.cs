/*
 * Tests the request and session contexts that DataContextManager keeps, nested path access and
 * deep cloning in context dictionaries, and how ParallelUtils gives each parallel action a request
 * context. RequestContext and SessionContext are shared static state. The tests therefore set them
 * to null in finally blocks or at the end, so later tests do not start from a left-over context.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using VALRELIO.Runtime.Common.Context;
using Xunit;

namespace VALRELIO.Runtime.Common.Tests
{
    public class ContextTests
    {
        /// <summary>
        /// Replaces the session source: each call returns user "42" with language 1033, keyed by
        /// "fixed".
        /// </summary>
        private class FixedUserAdapter : ISessionContextAdapter
        {
            public string GetSessionKey() { return "fixed"; }
            public SessionContext GetSessionContext() { return new SessionContext("42", 1033, GetSessionKey()); }
        }

        public ContextTests()
        {
            AppSetup.Init();
        }

        [Fact]
        public void RequestContext_TakesSessionFromAdapter()
        {
            try
            {
                // Clearing first makes the new request current. Its session then comes from the
                // source in effect, which gives user "1111" and language 2052.
                DataContextManager.RequestContext = null;
                var request = DataContextManager.CreateNewRequestContext();
                Assert.Same(request, DataContextManager.RequestContext);
                Assert.Equal("1111", DataContextManager.SessionContext.UserID);
                Assert.Equal(2052, request.ClientLangID);

                DataContextManager.SetSessionAdapter(new FixedUserAdapter());
                // Request ids grow with each new context, so the later empty one has the larger
                // id.
                var next = DataContextManager.CreateNewEmptyRequestContext();
                Assert.True(next.RequestId > request.RequestId);
                DataContextManager.CreateNewRequestContext();
                Assert.Equal("42", DataContextManager.SessionContext.UserID);
                // Language 1033 from the adapter's session gives the en-US culture.
                Assert.Equal("en-US", next.ClientCulture.Name);
            }
            finally
            {
                DataContextManager.RequestContext = null;
                DataContextManager.SessionContext = null;
            }
        }

        [Fact]
        public void DataContextDictionary_PathsAndDeepClone()
        {
            var application = new ApplicationContext();
            // SetValue with a path creates each missing level as a nested dictionary. The
            // several-key indexer walks the same path.
            application.SetValue(new[] { "user", "profile", "name" }, "Ann");
            Assert.Equal("Ann", application["user", "profile", "name"]);
            Assert.Same(application.GetDictionary(new[] { "user", "profile" }), application.GetDictionary("user").GetDictionary("profile"));
            // A path through a missing level returns null instead of throwing.
            Assert.Null(application.GetValue(new[] { "missing", "name" }));
            // Remove returns what it removed, here the nested "user" dictionary.
            Assert.IsType<DataContextDictionary>(application.Remove("user"));
            Assert.False(application.Contains("user"));
            application.SetValue(new[] { "order", "id" }, 1);
            // Clone keeps the ApplicationContext type, and the nested value survives.
            var applicationCopy = Assert.IsType<ApplicationContext>(application.Clone());
            Assert.Equal(1, applicationCopy["order", "id"]);

            var request = DataContextManager.CreateNewEmptyRequestContext(5);
            request.SetValue(new[] { "order", "id" }, 1);
            // The clone is deep: setting order.id to 2 in the copy leaves the request's value at
            // 1. RequestId 5 carries over.
            var copy = request.Clone();
            copy.SetValue(new[] { "order", "id" }, 2);
            Assert.Equal(1, request["order", "id"]);
            Assert.Equal(2, copy["order", "id"]);
            Assert.Equal(5, copy.RequestId);
            DataContextManager.RequestContext = null;
        }

        [Fact]
        public void ParallelUtils_GivesEachActionItsOwnRequestContext()
        {
            var ids = new ConcurrentBag<long>();
            // Four distinct ids across the four actions show each action ran with its own request
            // context. The test also requires every id to be negative.
            ParallelUtils.ParallelAndWaitAll(new[] { 1, 2, 3, 4 }, n => ids.Add(DataContextManager.RequestContext.RequestId));
            Assert.Equal(4, ids.Distinct().Count());
            Assert.All(ids, id => Assert.True(id < 0));
        }
    }
}
