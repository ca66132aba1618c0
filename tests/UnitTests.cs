/*
 * Checks the unit, dimension and concept classes. A unit of each of the three kinds must keep its
 * type, ID and two localizations through UnitSerialization, and must serialize again to the same
 * text. A lower-case id attribute must be read on loading. Dimensions, concepts and classifiers
 * must find and remove entries by ID or language, returning null or false when nothing matches.
 */
using ELVATIA.Data.Schema;
using Xunit;

namespace BackEnd.Tests
{
    public class UnitTests
    {
        public static TheoryData<UnitAbstract> UnitsOfEachKind()
        {
            DimensionClass length = new DimensionClass(DimensionEnum.basic) { ID = "L" };
            // The primitive is built on its own basic unit m, with km and L as its other
            // constructor arguments and the expression 1000*m. The basic unit in the returned data
            // is a second m built on the same dimension.
            UnitPrimtive primitive = new UnitPrimtive(new UnitBasic("m", length), "km", "L") { Expression = "1000*m" };
            UnitDerivation derivation = new UnitDerivation("m/s", new DimensionClass(DimensionEnum.compound) { ID = "L/T" }) { Expression = "m/s" };
            return new TheoryData<UnitAbstract> { new UnitBasic("m", length), primitive, derivation };
        }

        [Theory]
        [MemberData(nameof(UnitsOfEachKind))]
        public void AUnitOfEachKindSerializesAndComesBack(UnitAbstract unit)
        {
            // Each case adds one English and one Chinese localization, so the way back must keep
            // non-ASCII text and exactly two entries.
            unit.Add_Localization(new LocalizationClass(LocalizationEnum.EN_US) { Name = "name", Symbol = "sym", Description = "desc" });
            unit.Add_Localization(new LocalizationClass(LocalizationEnum.ZH_CN) { Name = "名", Symbol = "符", Description = "述" });

            UnitAbstract back = UnitSerialization.DeSerialization(UnitSerialization.Serialization(unit));

            Assert.IsType(unit.GetType(), back);
            Assert.Equal(unit.ID, back.ID);
            Assert.Equal(unit.UType, back.UType);
            Assert.Equal(2, back.Localizations.Count);
            LocalizationClass english = back.Return_Localization(LocalizationEnum.EN_US);
            Assert.Equal(new[] { "name", "sym", "desc" }, new[] { english.Name, english.Symbol, english.Description });
            Assert.Equal("名", back.Return_Localization(LocalizationEnum.ZH_CN).Name);
            // Serializing the copy again must match the first text, so nothing may be lost or
            // reordered on the way back.
            Assert.Equal(UnitSerialization.Serialization(unit), UnitSerialization.Serialization(back));
        }

        [Fact]
        public void DeSerializationReadsALowerCaseId()
        {
            // The attribute is spelled id in lower case and Type reads Basic, which must map to
            // UnitType.basic.
            UnitAbstract unit = UnitSerialization.DeSerialization("<Unit id=\"kg\" Type=\"Basic\"><Localizations /></Unit>");

            Assert.Equal("kg", unit.ID);
            Assert.Equal(UnitType.basic, unit.UType);
        }

        [Fact]
        public void ADimensionHoldsOneLocalizationALanguage()
        {
            DimensionClass dimension = new DimensionClass(DimensionEnum.basic);
            LocalizationClass english = new LocalizationClass(LocalizationEnum.EN_US) { Name = "length" };
            dimension.Add_Localization(english);
            // A second EN_US entry is not added: the count stays at 2 and the first name, length,
            // is kept.
            dimension.Add_Localization(new LocalizationClass(LocalizationEnum.EN_US) { Name = "distance" });
            dimension.Add_Localization(new LocalizationClass(LocalizationEnum.ZH_CN) { Name = "长度" });

            Assert.Equal(2, dimension.Localization.Count);
            Assert.Equal("length", dimension.Return_Localization(LocalizationEnum.EN_US).Name);
            // Removal works by object or by language and returns false once the entry is gone;
            // with both removed, lookup gives null.
            Assert.True(dimension.Remove_Localization(english));
            Assert.False(dimension.Remove_Localization(english));
            Assert.True(dimension.Remove_Localization(LocalizationEnum.ZH_CN));
            Assert.False(dimension.Remove_Localization(LocalizationEnum.ZH_CN));
            Assert.Null(dimension.Return_Localization(LocalizationEnum.EN_US));
        }

        [Fact]
        public void ConceptsAndClassifiersAreFoundAndRemovedByIdAndLanguage()
        {
            ConceptNS ns = new ConceptNS();
            ConceptClass concept = new ConceptClass { ID = "river" };
            // The concept is added to the namespace before it gets its localization and
            // classifier. ReturnConcept gives back the same instance, so later changes show
            // through the namespace.
            ns.AddConcept(concept);
            concept.AddLocalization(new LocalizationClass(LocalizationEnum.EN_US) { Name = "river" });
            ClassiferClass classifier = new ClassiferClass("water");
            concept.AddClassifer(classifier);
            classifier.AddLocalization(new LocalizationClass(LocalizationEnum.ZH_CN) { Name = "水" });

            Assert.Same(concept, ns.ReturnConcept("river"));
            Assert.Null(ns.ReturnConcept("lake"));
            Assert.Equal("river", concept.ReturnLocalization(LocalizationEnum.EN_US).Name);
            Assert.Null(concept.ReturnLocalization(LocalizationEnum.ZH_CN));
            Assert.Same(classifier, concept.ReturnClassifer("water"));
            Assert.Null(concept.ReturnClassifer("land"));
            Assert.Equal("水", classifier.ReturnLocalization(LocalizationEnum.ZH_CN).Name);

            // Each remove returns true once and false after that, and unknown IDs such as land and
            // lake return false without throwing.
            Assert.True(classifier.RemoveLocalization(LocalizationEnum.ZH_CN));
            Assert.False(classifier.RemoveLocalization(LocalizationEnum.ZH_CN));
            Assert.False(concept.RemoveClassifer("land"));
            Assert.True(concept.RemoveClassifer("water"));
            Assert.True(concept.RemoveLocalization(LocalizationEnum.EN_US));
            Assert.False(concept.RemoveLocalization(LocalizationEnum.EN_US));
            Assert.False(ns.RemoveConcept("lake"));
            Assert.True(ns.RemoveConcept("river"));
            Assert.Null(ns.ReturnConcept("river"));
        }
    }
}
