/*
 * Checks that both command forms pass the argument of Execute to their delegate, that CanExecute
 * follows a given predicate and is true without one, and that raising CanExecuteChanged with no
 * subscriber does not throw.
 */
using USBFT.Model;
using Xunit;

namespace USBFT.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void ExecuteHandsItsParameterToTheDelegate()
        {
            object received = null;
            new RelayCommand(parameter => received = parameter).Execute("E:\\");
            Assert.Equal("E:\\", received);

            string typed = null;
            new RelayCommand<string>(parameter => typed = parameter).Execute("C:\\Logs");
            Assert.Equal("C:\\Logs", typed);
        }

        [Fact]
        public void CanExecuteFollowsThePredicateAndIsTrueWithoutOne()
        {
            var command = new RelayCommand(parameter => { }, parameter => parameter != null);
            Assert.True(command.CanExecute("x"));
            Assert.False(command.CanExecute(null));
            // With no predicate, CanExecute is true even for a null argument.
            Assert.True(new RelayCommand(parameter => { }).CanExecute(null));

            // The typed predicate gets its argument as a string, so it can read Length directly.
            var typed = new RelayCommand<string>(parameter => { }, parameter => parameter.Length > 1);
            Assert.True(typed.CanExecute("ab"));
            Assert.False(typed.CanExecute("a"));
            Assert.True(new RelayCommand<string>(parameter => { }).CanExecute(null));
        }

        [Fact]
        public void RaiseCanExecuteChangedWithoutHandlerDoesNotThrow()
        {
            new RelayCommand(parameter => { }).RaiseCanExecuteChanged();
        }
    }
}
