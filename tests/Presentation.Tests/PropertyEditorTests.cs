/*
 * Wizard and PropertySheet navigation is driven through their buttons' Execute methods. The wizard
 * tests check that Next skips pages that are not selectable, that Back clears completion, and that
 * a page's asynchronous preview can veto Next. The sheet tests check that hiding the chrome also
 * hides the navigation pane, and the order in which the Accept and Apply previews and actions run.
 * Most tests call InitializePages and then Start before pressing any button.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.Presentation.Controls.PropertyEditors;
using Xunit;

namespace Presentation.Tests
{
    public class PropertyEditorTests
    {
        [Fact]
        public async Task WizardNextSkipsPagesThatAreNotSelectableAndBackReturns()
        {
            var first = new WizardPage { Name = "first" };
            // UpdateAction clears IsSelectable, so Next goes from the first page straight to the
            // last one.
            var skipped = new WizardPage { Name = "skipped", UpdateAction = x => x.IsSelectable = false };
            var last = new WizardPage { Name = "last" };
            var wizard = new Wizard();
            wizard.InitializePages(new[] { first, skipped, last });
            wizard.Start();

            Assert.Same(first, wizard.SelectedPage);
            Assert.False(wizard.BackButton.ActualIsEnabled);
            Assert.True(wizard.NextButton.ActualIsEnabled);
            Assert.Equal("Next", wizard.NextButton.ActualText);

            await wizard.NextButton.Execute();

            Assert.Same(last, wizard.SelectedPage);
            Assert.True(first.IsCompleted);
            // Jumping past the skipped page still marks it completed, along with the page that was
            // left.
            Assert.True(skipped.IsCompleted);
            // Next is disabled on the last page.
            Assert.False(wizard.NextButton.ActualIsEnabled);

            await wizard.BackButton.Execute();

            Assert.Same(first, wizard.SelectedPage);
            // Returning to a page clears its completion flag.
            Assert.False(first.IsCompleted);
        }

        [Fact]
        public async Task WizardNextStaysWhenThePageVetoes()
        {
            var actions = new List<string>();
            // A preview that returns false vetoes Next, so neither the page's NextAction nor the
            // wizard's NextAction may run.
            var first = new WizardPage
            {
                PreviewNextFuncAsync = _ => Task.FromResult(false),
                NextAction = _ => actions.Add("page"),
            };
            var wizard = new Wizard { NextAction = _ => actions.Add("wizard") };
            wizard.InitializePages(new[] { first, new WizardPage() });
            wizard.Start();

            await wizard.NextButton.Execute();

            Assert.Same(first, wizard.SelectedPage);
            // Neither action was recorded, which confirms the veto stopped both of them.
            Assert.Empty(actions);
        }

        [Fact]
        public void HidingTheChromeHidesThePanesOfAStartedSheet()
        {
            var sheet = new PropertySheet();
            sheet.InitializePages(new[] { new PropertySheetPage() });
            sheet.Start();

            // Set after Start, and the Actual values must follow it.
            sheet.IsChromeVisible = false;

            Assert.False(sheet.ActualIsChromeVisible);
            Assert.False(sheet.ActualIsNavigationPaneVisible);
        }

        [Fact]
        public async Task PropertySheetAcceptRunsPreviewsThenPageActionsThenItsOwn()
        {
            var calls = new List<string>();
            var general = new PropertySheetPage
            {
                PreviewAcceptFunc = _ => { calls.Add("preview general"); return true; },
                AcceptAction = _ => calls.Add("accept general"),
            };
            var advanced = new PropertySheetPage
            {
                PreviewAcceptFuncAsync = _ => { calls.Add("preview advanced"); return Task.FromResult(true); },
                AcceptAction = _ => calls.Add("accept advanced"),
            };
            var sheet = new PropertySheet { AcceptAction = _ => calls.Add("accept sheet") };
            sheet.InitializePages(new[] { general, advanced });
            sheet.Start();

            // Every page's preview runs first, whether it is synchronous or asynchronous. The page
            // accept actions follow in page order, and the sheet's own action runs last.
            await sheet.GetButton(PropertyEditorButtonId.Accept).Execute();

            Assert.Equal(new[] { "preview general", "preview advanced", "accept general", "accept advanced", "accept sheet" }, calls);
            Assert.True(sheet.AcceptButton.IsDefault);
        }

        [Fact]
        public async Task PropertySheetApplyRunsNoActionWhenAPreviewFails()
        {
            var calls = new List<string>();
            var page = new PropertySheetPage
            {
                PreviewApplyFunc = _ => false,
                ApplyAction = _ => calls.Add("apply page"),
            };
            var sheet = new PropertySheet { ApplyAction = _ => calls.Add("apply sheet") };
            sheet.InitializePages(new[] { page });

            // Start is never called here. Because the only preview returns false, neither the
            // page's apply action nor the sheet's apply action runs.
            await sheet.ApplyButton.Execute();

            Assert.Empty(calls);
        }
    }
}
