/*
 * Declares the enumerations used for battery, voltage and test settings and statuses; apart from
 * Enum_StatusTest, members take values counting up from 0 in declaration order, so reordering them
 * changes their numbers.
 */
namespace TestView
{
    public enum Enum_BatteryType
    {
        Enum_AGM,
        Enum_Flooded,
    }

    public enum Enum_VoltageTest
    {
        Enum_6V,
        Enum_8V,
        Enum_12V,
    }

    public enum Enum_NormaTest
    {
        Enum_AH,
        Enum_RC,
        Enum_User,
    }

    public enum Enum_StatusTest
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 of an Enum_StatusTest field matches no
        /// named member.
        /// </summary>
        Enum_Started = 1,
        Enum_Finished = 2,
        Enum_Cancel = 3,
        Enum_Memory_Full = 4,
    }

    public enum Enum_StatusVoltage
    {
        Enum_Voltage_OK,
        Enum_Voltage_Low,
        Enum_Voltage_High,
    }

    public enum ETipoTeste
    {
        App,
        TestePadraoDiagnostico,
        TesteSomenteBateria,
        TesteSomenteAlternador,
        TesteSomenteBalancoConsumo,
        TesteSomenteCorrenteFuga,
    }

    public enum ETesteSequencial
    {
        Sequencial,
    }

    public enum EPadrao
    {
        Padrao,
    }

    public enum ETesteEnvio
    {
    }

    public enum ETipoNorma
    {
        SAE,
        ABNT,
        DIN,
        EN,
        IEC,
    }

    public enum ETipoResultado
    {
    }
}
