using System.Linq;
using VALNOTEC.BELROTIX.PP9WebAPI.Tests;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using VALNOTEC.ProPricer.Model.Pricing.Source;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class BusinessObjectRuleTests
    {
        [Fact]
        public void AutoShutdownTimeoutBelowItsRangeIsRefused()
        {
            // A user's auto shutdown timeout must lie between 15 and 7200 minutes.
            var property = User.AutoShutdownTimeoutProperty.GetDescriptor();
            var range = property.InternalGetRange((IComponentContext)null);

            var error = Assert.Throws<BOPropertyValueException>(() => property.EnsureInRange(null, 10, range));

            Assert.Equal(10, error.Value);
            property.EnsureInRange(null, 15, range);
        }

        [Fact]
        public void AutoNumberNextIsAboveACommittedValueThatPassedThePendingOne()
        {
            // A pending 4 and a counter reloaded as 6: the next number is 7, not a second 5 or 6.
            var number = new AutoNumber { Value = 3 };
            number.AddPending(null, 4);
            number.Value = 6;

            Assert.Equal(7, number.Next());
        }

        [Fact]
        public void RenamedReportKeepsItsUniqueNameRule()
        {
            // A report's name only has to differ from the other reports; the report itself is no clash.
            var library = DataConstants.GlobalLibraryId;
            var server = Server(SecurityItemId.RegularReport, BasePermissionSet.ItemAccess | BasePermissionSet.ItemEdit, out var userId, out _);
            server.Add<ReportDefaults>(library, default(EntityId), new ReportDefaultsData());
            var categoryId = server.Add<ReportCategory>(library, new ReportCategoryData { Name = "Costs" });
            server.Add<Report>(library, new ReportData { Name = "Costs", CategoryId = categoryId });
            var report = server.OpenWorkspace(userId).Reports.RegularReports.Items().Single();

            report.BeginEdit();
            report.Name = "Costs by task";

            Assert.Empty(report.BrokenRules.Select(rule => rule.ErrorMessage));
        }

        [Fact]
        public void AValueIsAddedToACriterionThatHasNone()
        {
            // A new criterion on the proposal name takes its first value through AddValue.
            var server = Server(SecurityItemId.ProposalSelection, BasePermissionSet.ItemAccess | BasePermissionSet.ItemEdit | BasePermissionSet.ContainerAccess | BasePermissionSet.ContainerAdd, out var userId, out _);
            var selection = server.OpenWorkspace(userId).ProposalSelections.AddNew();

            var criterion = selection.Criteria.AddNew();
            criterion.Field = ProposalSelection.Fields.Name;
            criterion.AddValue("Alpha");

            Assert.Equal(new object[] { "Alpha" }, criterion.Value.ToArray());
        }

        [Fact]
        public void EmptyFieldValueIsLessThanAValueButNotThanEmpty()
        {
            var lessThan = Selection.Comparators.Int32.LessThan;

            Assert.True(lessThan.Matches(null, (object)5));
            Assert.False(lessThan.Matches(null, (object)null));
        }

        [Fact]
        public void PriceBreakWithoutAFromQuantityLeavesTheOtherBreakOpenEnded()
        {
            // A quote's second price break starts with no from quantity; the first break's upper bound stays open.
            var library = DataConstants.GlobalLibraryId;
            var server = Server(SecurityItemId.MaterialCostSource, BasePermissionSet.ItemAccess | BasePermissionSet.ItemEdit, out var userId, out var currencyId);
            server.Add<MaterialLibrary>(library, default(EntityId), new MaterialLibraryData());
            var materialId = server.Add<Material>(library, new MaterialData { Name = "Bolt", Type = MaterialType.Part, MakeBuy = MakeBuy.Buy });
            server.Add<MaterialCostSource>(materialId, new MaterialCostSourceData
            {
                Name = "Acme",
                Type = MaterialCostSourceType.Quote,
                CurrencyId = currencyId,
                CostDetails = new DataContainer<MaterialCostSourceData.CostDetail>(new[] { new MaterialCostSourceData.CostDetail { FromQty = 1, UnitCost = 10 } }),
            });
            var materials = server.OpenWorkspace(userId).GlobalLibrary.MaterialLibraries.CommonLibrary.Materials;
            materials.Open();
            var costSources = materials.Items().Single().CostSources;
            costSources.Open();
            var quote = costSources.Quotes.Items().Single();

            quote.BeginEdit();
            var first = quote.CostDetails.Items().Single();
            quote.CostDetails.AddNew();

            Assert.Null(first.ToQty);
        }

        [Fact]
        public void MovedBurdenElementLeavesTheDefinitionsOnTheElementsTheyUsed()
        {
            // X: base -1 and factor C; Y: base B and factor D. Moving B behind D gives A, C, D, B.
            var algorithm = Algorithm("", "A", "B", "C", "D");
            var x = algorithm.COMDefinitions.AddNew(); x.Name = "X"; x.BasePosition = -1; x.FactorPosition = 2;
            var y = algorithm.COMDefinitions.AddNew(); y.Name = "Y"; y.BasePosition = 1; y.FactorPosition = 3;

            algorithm.BurdenCostElements[1].Position = 3;

            Assert.Equal(new int?[] { -1, 1, 3, 2 }, new[] { x.BasePosition, x.FactorPosition, y.BasePosition, y.FactorPosition });
        }

        [Fact]
        public void SpreadsheetFormulaOfANegatedRateKeepsItsMinusSign()
        {
            // The rate is cell D1, so the cost of -{OH} is -D1.
            var algorithm = Algorithm("[OH] = -{OH}", "OH", "Price");
            algorithm.BurdenCostElements[1].Type = BurdenCostElementType.Price;
            algorithm.TotalPriceElement = algorithm.BurdenCostElements[1];
            var buffer = new ExcelPricingCalculator(algorithm).CreateBuffer();
            buffer.Hours = buffer.DirectRate = buffer.BurdenRate[0] = 0;
            buffer.BurdenRateReference[0] = "D1";

            buffer.Calculate();

            Assert.Equal("-D1", buffer.BurdenCost[0].Formula);
        }

        [Fact]
        public void RefreshedFormulaTextKeepsAnExplicitBase()
        {
            var formula = new FormulaInfo(Algorithm("[OH] = Base({Amount}) * {OH} * 2", "OH"));

            formula.UpdateText();

            Assert.Equal("[OH] = Base({Amount}) * {OH} * 2", formula.Text);
        }

        [Fact]
        public void PP89FormulaLineWithATrailingCommentCompiles()
        {
            var algorithm = new AlgorithmData { Name = "Labor", Formula = "HR * LR = DD 'direct cost", CompiledFormula = new short[0] };

            Assert.Equal("DirectCost = (Hours * DirectRate);", PP89Compiler.Invoke(algorithm).Code.ToString());
        }

        [Fact]
        public void DisposedMaterialCostRuleSetIsClearedFromTheProposal()
        {
            // Once the deleted rule set goes away, the proposal no longer holds it and saves no link to it.
            var server = Server(SecurityItemId.Proposal, BasePermissionSet.ItemAccess, out var userId, out var currencyId);
            server.Add<ReportDefaults>(DataConstants.GlobalLibraryId, default(EntityId), new ReportDefaultsData());
            var ruleSetId = server.Add<MaterialCostRuleSet>(default(EntityId), new MaterialCostRuleSetData { Name = "Standard" });
            server.Add<Proposal>(default(EntityId), new ProposalData { Name = "Bid", CurrencyId = currencyId, MaterialCostRuleSetId = ruleSetId });
            var workspace = server.OpenWorkspace(userId);
            var ruleSet = workspace.MaterialCostRuleSets.Items().Single();
            var proposal = workspace.Proposals.Items(true, true).Single();
            Assert.Same(ruleSet, proposal.MaterialCostRuleSet);

            ruleSet.Dispose();

            Assert.Null(proposal.MaterialCostRuleSet);
        }

        [Fact]
        public void ResourceFieldRulesOfAnEntityIndexTheLibrarysFieldDefinitions()
        {
            var server = Server(SecurityItemId.MaterialCostRuleSet, BasePermissionSet.ItemAccess, out var userId, out _);
            server.Add<MaterialCostRuleSet>(default(EntityId), new MaterialCostRuleSetData { Name = "Standard" });
            var workspace = server.OpenWorkspace(userId);

            var rules = new RuleSetFieldRules(workspace.MaterialCostRuleSets.Items().Single());

            Assert.Same(workspace.GlobalLibrary.ResourceFieldDefinitions, rules.Definitions);
        }

        // A server whose global library is in USD, and a user whose role holds the permissions on the item.
        private static InMemoryDataServer Server(SecurityItemId item, BasePermissionSet permissions, out EntityId userId, out EntityId currencyId)
        {
            var library = DataConstants.GlobalLibraryId;
            var server = new InMemoryDataServer();
            var roleId = server.Add<Role>(library, new RoleData { Name = "Estimators" });
            userId = server.Add<User>(library, new UserData { Name = "estimator", RoleId = roleId });
            server.Add<RolePermissionInfo>(roleId, default(EntityId), new PermissionInfoData
            {
                BaseSet = new DataContainer<BasePermissionData>(new[] { new BasePermissionData { ItemId = item, Permissions = permissions } }),
                EntitySet = new DataContainer<EntityPermissionData>(0),
            });
            currencyId = server.Add<Currency>(library, new CurrencyData { Name = "USD", Symbol = "$", Decimals = 2, Type = CurrencyType.System, Enabled = true });
            server.Add<Library>(library, default(EntityId), new LibraryData { CurrencyId = currencyId });
            return server;
        }

        private static AlgorithmSource Algorithm(string formula, params string[] elementNames)
        {
            var algorithm = new AlgorithmSource { Formula = formula };
            foreach (var name in elementNames)
                algorithm.BurdenCostElements.AddNew().Name = name;
            return algorithm;
        }

        private sealed class RuleSetFieldRules : ResourceFieldsRules<MaterialCostRuleSet, MaterialCostRuleSet>
        {
            public RuleSetFieldRules(MaterialCostRuleSet parent) : base(parent) { }

            protected override MaterialCostRuleSet GetEntity() => parent;

            protected override ResourceFieldValueRulePropertyDescriptorBase<MaterialCostRuleSet> GetFieldDescriptor() => null;
        }
    }
}
