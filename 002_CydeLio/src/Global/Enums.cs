using System;

namespace CydeLio.Global
{
    public static class Enums
    {
        public enum CheckDetailStatus
        {
            In, Out, InClosed, OutClosed
        }

        /// <summary>
        /// None is listed first, so it is the value 0 and the default for an unset InvoiceStatus.
        /// </summary>
        public enum InvoiceStatus
        {
            None,
            Saved,
            Sended
        }

        /// <summary>
        /// Members are Arabic identifiers. Parsing uses these exact names, so renaming one changes
        /// which text parses.
        /// </summary>
        public enum MoneyDetailString
        {
            نقدي,
            شيكات,
            شيكات_تم_استيرادها,
            شيكات_شخصية_منقولة,
            شيكات_واردة_منقولة,
            راجع,
            مش_راجع
        }

        public enum MoneyDetailType
        {
            Cash,
            Checks,
            DisCount,
            ChecksP,
            Commission,
            Fratta,
            Visa
        }

        /// <summary>
        /// Members are numbered from 0 in declaration order. Inserting or reordering a member
        /// shifts the number of every member after it, so new ones belong at the end.
        /// </summary>
        public enum MoneyType
        {
            MoneyIn,
            MoneyOut,
            MoneyChckI,
            MoneyChckB,
            Income,
            InWithMony,
            ImptMoney,
            OutWthMony,
            Outcome,
            EradInc,
            MasrofOut,
            Invoice_S,
            Invoice_B,
            Invoice_M,
            Invoice_RS,
            Invoice_RB,
            ByHand,
            FileIn,
            FileOut,
            FilesOnly,
            FilesNote,
            Asset,
            Conversion,
            Salary,
            Maint,
            MaintCar,
            EmpSalary,
            ShoesMoney,
            KasiaDain,
            MasroofDof,
            Production,
            Tax,
            Prods24
        }

        public enum OpType { Buy, Sell, Machine, ReturnBuy, ReturnSell }

        /// <summary>
        /// None is the value 0, so an unset PrintingStatus reads as not printed.
        /// </summary>
        public enum PrintingStatus
        {
            None,
            Printed
        }

        public enum ProcessType { Add, Edit, Show }
    }
}
