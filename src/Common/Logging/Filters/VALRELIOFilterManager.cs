/*
 * Decides, per log category, whether a write passes the configured filters. LoadVALRELIOFilter
 * registers the class, module and user filter factories, then turns each category's configured
 * Filter entries into a LogFilterCollection keyed by category name. Enabled looks up that
 * collection and asks every filter in it. A collection passes only when all of its filters pass,
 * and an empty collection rejects exception types, which the exception writer treats as permission
 * to write.
 */
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.Config.Runtime;

namespace VALRELIO.Runtime.Common.Logging.Filters
{
    internal class VALRELIOFilterManager
    {
        /// <summary>
        /// Category name to LogFilterCollection; replaced as a whole on each load.
        /// </summary>
        private static Hashtable _filters = new Hashtable();

        /// <summary>
        /// Filter type name to factory. Type names not found here go to the default factory, which
        /// also receives the type name.
        /// </summary>
        private static Hashtable _filterFactory = new Hashtable();

        private static DefaultVALRELIOFilterFactory _defaultFilterFactory = new DefaultVALRELIOFilterFactory();

        /// <summary>
        /// Call only after the log configuration section is loaded, since the configured filters
        /// are read from it. Calling again rebuilds both tables from scratch; the filter table is
        /// built aside and then swapped in, so Enabled never sees it half filled.
        /// </summary>
        public static void LoadVALRELIOFilter()
        {
            _filterFactory.Clear();
            var filters = new Hashtable();

            _filterFactory.Add("class", new ClassVALRELIOFilterFactory());
            _filterFactory.Add("module", new ModuleVALRELIOFilterFactory());
            _filterFactory.Add("user", new UserVALRELIOFilterFactory());

            var configs = VALRELIOLogManager.LogConfig;

            filters.Add(LogCategory.EXCEPTION, CreateLogFilterCollection(configs.Logs.Exception.Filters));

            filters.Add(LogCategory.SYSTEM, CreateLogFilterCollection(configs.Logs.System.Filters));

            filters.Add(LogCategory.TRACE, CreateLogFilterCollection(configs.Logs.Trace.Filters));

            _filters = filters;
        }

        private static LogFilterCollection CreateLogFilterCollection(List<Filter> listFilter)
        {
            var logFilterCollection = new LogFilterCollection();

            foreach (var filter in listFilter)
            {
                // Entries without a condition are dropped, so such a filter has no effect.
                if (string.IsNullOrEmpty(filter.Condition))
                {
                    continue;
                }

                var filterFactory = _filterFactory[filter.Type] as AbstractVALRELIOFilterFactory;
                IGTPFilter valrelioFilter = null;
                if (filterFactory == null)
                {
                    valrelioFilter = _defaultFilterFactory.CreateVALRELIOFilter(filter.Condition, filter.Type);
                }
                else
                {
                    valrelioFilter = filterFactory.CreateVALRELIOFilter(filter.Condition);
                }

                // A factory that returns null adds nothing, because AddVALRELIOFilter skips nulls.
                logFilterCollection.AddVALRELIOFilter(valrelioFilter);
            }

            return logFilterCollection;
        }

        public static bool Enabled(FilterContext context)
        {
            // Keys are the three category names added by LoadVALRELIOFilter.
            var filterCollection = (LogFilterCollection)_filters[context.LogCategory];
            return filterCollection.EnableLog(context);
        }
    }

    internal class LogFilterCollection
    {
        private List<IGTPFilter> _filters = new List<IGTPFilter>();

        public void AddVALRELIOFilter(IGTPFilter valrelioFilter)
        {
            if (valrelioFilter != null)
            {
                _filters.Add(valrelioFilter);
            }
        }

        /// <summary>
        /// Filters combine with AND: the first one that rejects ends the loop with false.
        /// </summary>
        public bool EnableLog(FilterContext context)
        {
            foreach (var filter in _filters)
            {
                if (!filter.EnableLog(context))
                    return false;
            }

            // An empty collection rejects only when the context carries an Exception-derived type.
            // System and trace contexts leave Type null, so they pass.
            if (_filters.Count == 0 && context.Type != null && typeof(System.Exception).IsAssignableFrom(context.Type))
                return false;

            return true;
        }
    }

    public class FilterContext
    {
        public string LogCategory { get; set; }

        public System.Type Type { get; set; }

        public string ModuleName { get; set; }
    }

    internal class ModuleFilter : AbstractVALRELIOFilter
    {
        private string[] conditions;

        public ModuleFilter(string condition)
        {
            conditions = this.GetArray(condition);
        }

        public override bool EnableLog(FilterContext context)
        {
            var moduleName = context.ModuleName;
            // Without a module name, the module filter rejects.
            if (string.IsNullOrEmpty(moduleName))
                return false;

            return EnablePass(conditions, moduleName);
        }
    }

    internal class ModuleVALRELIOFilterFactory : AbstractVALRELIOFilterFactory
    {
        public override IGTPFilter CreateVALRELIOFilter(string condition)
        {
            return new ModuleFilter(condition);
        }
    }

    internal class UserFilter : AbstractVALRELIOFilter
    {
        private string[] conditions;

        public UserFilter(string condition)
        {
            conditions = this.GetArray(condition);
        }

        public override bool EnableLog(FilterContext context)
        {
            // Without a session context, the user is matched as "0".
            var userId = "0";
            if (DataContextManager.SessionContext != null)
            {
                userId = DataContextManager.SessionContext.UserID.ToString();
            }

            return EnablePass(conditions, userId);
        }
    }

    internal class UserVALRELIOFilterFactory : AbstractVALRELIOFilterFactory
    {
        public override IGTPFilter CreateVALRELIOFilter(string condition)
        {
            return new UserFilter(condition);
        }
    }
}
