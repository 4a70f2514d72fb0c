/*
 * Checks core rules in isolation: Bootstrap registrations resolved through DependencyResolver and
 * Splat's locator, AsyncLock letting one caller in at a time, RegisterChange handlers on a
 * BindableViewModel, and EvaluatorHelper's condition expressions. Each test builds its own
 * objects. The resolver test registers into the shared container, so it uses nested types that no
 * other test here touches. The evaluator tests pass a dictionary of values whose keys are the
 * names used inside the expression text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Dorviro.Mobile.Core;
using Dorviro.Mobile.Core.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Application.Helpers;
using Xunit;

namespace Dorviro.Mobile.Tests.Core
{
    public class CoreRulesTests
    {
        class Transient { }

        class Shared { }

        class Unregistered { }

        /// <summary>
        /// The setter has no equality check, so each assignment calls OnPropertyChanged.
        /// </summary>
        class Person : BindableViewModel
        {
            string _name;

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    OnPropertyChanged();
                }
            }
        }

        [Fact]
        public void ResolverGivesNewTransientsOneSingletonAndNullForUnregistered()
        {
            Bootstrap.Register<Transient>(r => new Transient());
            Bootstrap.RegisterSingleton<Shared>(r => new Shared());

            var resolver = DependencyResolver.Current;

            // Register gives a new instance on every Get. RegisterSingleton gives one instance,
            // whether it is looked up by the generic call, by Type, or through Splat's locator.
            Assert.NotSame(resolver.Get<Transient>(), resolver.Get<Transient>());
            Assert.Same(resolver.Get<Shared>(), resolver.Get(typeof(Shared)));
            Assert.Same(resolver.Get<Shared>(), Splat.Locator.Current.GetService(typeof(Shared)));
            // A type that was never registered yields null rather than an exception.
            Assert.Null(resolver.Get<Unregistered>());
        }

        [Fact]
        public async Task AsyncLockLetsOneCallerInAtATime()
        {
            var asyncLock = new AsyncLock();
            var inside = 0;
            // most keeps the highest number of callers seen inside at once; it would reach 3 if
            // all three callers overlapped during the 20 ms delay.
            var most = 0;

            async Task Enter()
            {
                // Disposing what LockAsync returns releases the lock, which lets the next waiting
                // Enter in.
                using (await asyncLock.LockAsync())
                {
                    most = Math.Max(most, ++inside);
                    await Task.Delay(20);
                    inside--;
                }
            }

            await Task.WhenAll(Enter(), Enter(), Enter());

            Assert.Equal(1, most);
        }

        [Fact]
        public void RegisterChangeRunsHandlersInOrderOnlyWhenThePropertyChanges()
        {
            var person = new Person();
            var calls = new List<string>();

            person.RegisterChange(nameof(Person.Name), () => { calls.Add("first " + person.Name); return Task.CompletedTask; },
                () => { calls.Add("second"); return Task.CompletedTask; });

            // Registering the handlers runs none of them.
            Assert.Empty(calls);

            person.Name = "Ana";

            // The handlers run in the order given, and the first already sees the new value.
            Assert.Equal(new[] { "first Ana", "second" }, calls);

            person.Dispose();
            person.Name = "Eva";

            // After Dispose, setting the name runs neither handler, so the count stays at 2.
            Assert.Equal(2, calls.Count);
        }
    
        [Fact]
        public void EvaluatorEvaluatesTheCallersExpressionWithTheCallersValues()
        {
            // Age 30 fails Age <= 18 but passes the OR branch through Age >= 25; multiple3 is not
            // in the list, so IN is false.
            var values = new Dictionary<string, object> { { "Multiple", "multiple3" }, { "Age", 30 } };

            Assert.False(EvaluatorHelper.EvalExpression("(Age <= 18)", values));
            Assert.True(EvaluatorHelper.EvalExpression("(Age <= 18 OR Age >= 25)", values));
            Assert.False(EvaluatorHelper.EvalExpression("(Multiple IN ('multiple1', 'multiple2'))", values));
        }

        [Fact]
        public void EvaluatorNegatesNotInConditions()
        {
            var values = new Dictionary<string, object> { { "Multiple", "multiple2" }, { "Age", 30 } };

            // multiple2 is in the list, so NOT IN is false. Below, multiple2 is not in
            // ('multiple3') and 30 >= 25, so AND gives true; this also joins a bracketed clause
            // with a bare comparison.
            Assert.False(EvaluatorHelper.EvalExpression("(Multiple NOT IN ('multiple1', 'multiple2'))", values));
            Assert.True(EvaluatorHelper.EvalExpression("(Multiple NOT IN ('multiple3')) AND Age >= 25", values));
        }
    }
}
