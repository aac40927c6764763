/*
 * Turns text into enum members through a case-insensitive Enum.Parse followed by an Enum.IsDefined
 * check, and renders an enum's member names as one quoted, comma-separated string. It also nests
 * the enums these helpers are used with. Both TryGetEnumElement overloads apply the same rule:
 * null, empty or unknown text, or a T that is not an enum, ends in the caught exception. A parsed
 * value that matches no member is rejected too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDETIA.Global
{
    public static class Enums
    {
        /// <summary>
        /// Falls back to defualtValue on every failure instead of throwing. For example, "sell"
        /// gives Bonus.Sell, while "9" or null gives the default passed in.
        /// </summary>
        public static T TryGetEnumElement<T>(string item, T defualtValue)
        {
            try
            {
                var obj = Enum.Parse(typeof(T), item, true);
                // Enum.Parse accepts numeric strings such as "9" for Bonus even when no member has
                // that value. This check keeps such values out of the result.
                return Enum.IsDefined(typeof(T), obj) ? (T)obj : defualtValue;
            }
            catch (Exception)
            {
                return defualtValue;
            }
        }

        /// <summary>
        /// Reports success through the return value and leaves the parsed member in obj. On failure
        /// obj is default(T), which is the value 0. That is a real member for most enums here, so
        /// callers must test the bool rather than obj.
        /// </summary>
        public static bool TryGetEnumElement<T>(string item, out T obj)
        {
            obj = default(T);
            try
            {
                var result = Enum.Parse(typeof(T), item, true);
                if (Enum.IsDefined(typeof(T), result))
                {
                    obj = (T)result;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when enumType is not an enum. For Bonus the result is
        /// 'None','Sell','Buy','Both', with names in the order of their underlying values.
        /// </summary>
        public static string GetEnumData(Type enumType)
        {
            if (!enumType.IsEnum) return null;
            string tempData = null;
            Enum.GetNames(enumType).ToList().ForEach(temp => { tempData = tempData + "'" + temp + "'" + ","; });

            // Drops the comma appended after the last name.
            return tempData.Remove(tempData.Length - 1);
        }

        public enum Bonus
        {
            None,
            Sell,
            Buy,
            Both
        }

        public enum ButtonAction
        {
            NONE,
            SAVE,
            SAVE_OPEN,
            DELETE,
            EDIT,
            PRINT,
            OPEN,
            OpenDrawer,
            EXIT,
            NEW_TAB,
            AddQuantity,
            SubtractQuantity,
            PopUPQuantity,
            PopUPPrice,
            ItemsList
        }

        public enum CheckDetailStatus
        {
            In, Out, InClosed, OutClosed
        }

        public enum Color
        {
            None,
            Color
        }

        public enum Comparison
        {
            None,
            Equals,
            NotEquals,
            Between,
            NotBetween,
            Like,
            NotLike,
            GreaterThan,
            GreaterOrEquals,
            LessThan,
            LessOrEquals,
            In,
            NotIn
        }

        public enum CostType
        {
            Total,
            Quantity,
            Size,
            Manual
        }

        public enum DataType
        {
            /// <summary>
            /// Parsing needs the underscore form, such as "System_Int32". "System.Int32" fails and
            /// falls back to the default.
            /// </summary>
            System_Int64,
            System_Int32,
            System_String,
            System_DateTime,
            System_double,
            Sum
        }

        public enum Digits
        {
            None,
            D1,
            D2,
            D3,
            D4,
            D5
        }

        public enum Dimentions
        {
            None,
            OneDim,
            TwoDim,
            ThreeDim
        }

        public enum FormType
        {
            /// <summary>
            /// The leading underscore is part of each name, so "_edit" parses but "edit" does not.
            /// </summary>
            _ADD,
            _EDIT
        }

        public enum IDate
        {
            None,
            Date
        }

        public enum InvoiceStatus
        {
            None,
            Saved,
            Sended
        }

        public enum ItemType
        {
            a_store, a_storeAccess, a_storeDate, a_storeNote, a_storeNoteC1, a_storePicture,
            a_storeNotePicture, a_storeTax, a_storeDiscountPercentage, a_storeDiscountNumber,
            a_storeDiscbonusPercentage, a_storeTaxbonusPercentage,
            a_storeArea, a_storeVol, a_Volume, a_storeArea_Note, a_VegetableMarket, a_Yard, a_SerialNumber, a_SerialNumberDate,
            a_al, c_cont, b_al, a_Gathering, a_Shoes, a_Shoes_C, a_Shoes_S, a_Shoes_SC, a_ProdAuto, a_Gold
        }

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

        public enum Notes
        {
            None,
            Note1,
            Note2,
            Note3
        }

        /// <summary>
        /// Numbering starts at 1, so ASC is 2 and DESC is 3. default(OrderBy), which is 0, is not a
        /// member.
        /// </summary>
        public enum OrderBy
        {
            None = 1,
            ASC,
            DESC
        }

        public enum PaperLayout
        {
            Portrait,
            Landscape
        }

        /// <summary>
        /// Values are explicit and not in declaration order, so casts from numbers must use them.
        /// GetEnumData lists Letter, A3, A4, A5, Custom, in value order.
        /// </summary>
        public enum PaperType
        {
            A4 = 9,
            Letter = 1,
            A3 = 8,
            A5 = 11,
            Custom = 13
        }

        public enum PrintingStatus
        {
            None,
            Printed
        }

        /// <summary>
        /// Stages are numbered from 1, so a failed out-parse leaves obj as 0, which matches no
        /// stage.
        /// </summary>
        public enum ProductionStages
        {
            Stage1 = 1, Stage2 = 2, Stage3 = 3, Stage4 = 4, Stage5 = 5
        }

        public enum QueryFilter
        {
            None,
            Text,
            Between,
            Comparison,
            CheckBox,
            Searcher, Equal
        }

        public enum ResourcesType
        {
            Car, Machine, Room, Asset, CarDay
        }

        public enum Serial
        {
            None,
            Serial,
            SerialWQ
        }

        public enum Size
        {
            None,
            Size
        }

        public enum SubItem
        {
            None,
            Aluminium,
            Gathering
        }

        public enum TextAlign
        {
            /// <summary>
            /// Starts at 1, like OrderBy, so the zero default is not one of Left, Center or Right.
            /// </summary>
            Left = 1,
            Center = 2,
            Right = 3
        }
    }
}
