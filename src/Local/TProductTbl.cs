/*
 * Caches products in a local TProduct table that has no uid column, so every user reads the same
 * rows. The list methods drop rows whose state is 0, while CountProduct counts every row.
 * SaveOrUpdateProduct decides for each item whether to update or insert by first counting rows
 * with its product_id. Text values are written with single quotes doubled.
 */
using System;
using System.Collections.Generic;

using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Local
{
    /// <summary>
    /// 商品结构表
    /// </summary>
    public class TProductTbl : LocalDbBase
    {
        /// <summary>
        /// This must match the table name spelled out in CreateTbl.
        /// </summary>
        private const string TProduct = "TProduct";

        /// <summary>
        /// 创建表
        /// </summary>
        public void CreateTbl()
        {
            // 创建表
            HandleDB("CREATE table IF NOT EXISTS 'TProduct' ('product_id' " + DBTypeString
                + ", 'product_name' " + DBTypeString + ", 'amount_ori' " + DBTypeInteger
                + ", 'amount' " + DBTypeInteger + ", 'days' " + DBTypeInteger
                + ", 'state' " + DBTypeInteger + ", 'detail' " + DBTypeString
                + ", 'is_discount' " + DBTypeInteger
                + ", 'cur_type' " + DBTypeString + ", 'average' " + DBTypeString
                + ");");
        }

        /// <summary>
        /// 更新表
        /// </summary>
        public void UpdateTbl()
        {
        }

        /// <summary>
        /// 获取商品结构列表
        /// </summary>
        public void GetAllProduct(out List<ProductItem> productList)
        {
            // A list is always assigned, so the caller receives an empty list when the select
            // fails.
            productList = new List<ProductItem>();
            // Rows with state 0 are left out of the list.
            string sqlStr = $"select product_id,product_name,amount_ori,amount,days,state,detail,is_discount,cur_type,average from {TProduct} where state != 0";
            System.Data.DataTable dt = HandleDBSelect(sqlStr);
            if (dt == null)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dr = dt.Rows[i];
                // amount_ori, amount, days, state and is_discount must hold numeric text; an empty
                // or NULL cell makes Convert.ToInt32 throw. Since there is no order by, the list
                // follows the row order the database returns.
                productList.Add(new ProductItem()
                {
                    product_id = string.Format("{0}", dr["product_id"]),
                    product_name = string.Format("{0}", dr["product_name"]),
                    amount_ori = Convert.ToInt32(string.Format("{0}", dr["amount_ori"])),
                    amount = Convert.ToInt32(string.Format("{0}", dr["amount"])),
                    days = Convert.ToInt32(string.Format("{0}", dr["days"])),
                    state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                    detail=string.Format("{0}", dr["detail"]),
                    is_discount = Convert.ToInt32(string.Format("{0}", dr["is_discount"])),
                    cur_type = string.Format("{0}", dr["cur_type"]),
                    average = string.Format("{0}", dr["average"])
                });

            }
        }
        /// <summary>
        /// 通过结算类型获取商品结构
        /// </summary>
        public void GetProductByCurType(string curType, out List<ProductItem> productList)
        {
            // An empty list, not null, is returned when nothing matches or the select fails.
            productList = new List<ProductItem>();
            var sqlBuild = new System.Text.StringBuilder();
            sqlBuild.Append($"select product_id,product_name,amount_ori,amount,days,state,detail,is_discount,cur_type,average from {TProduct} ");
            // curType is quoted with its single quotes doubled; a null curType gives cur_type =
            // '', which matches only empty values.
            sqlBuild.AppendFormat("where cur_type = '{0}'", curType?.Replace("'", "''"));
            // This applies the same state filter as GetAllProduct.
            sqlBuild.Append($" and state != 0");
            System.Data.DataTable dt = HandleDBSelect(sqlBuild.ToString());
            if (dt == null)
                return;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                System.Data.DataRow dr = dt.Rows[i];
                productList.Add(new ProductItem()
                {
                    product_id = string.Format("{0}", dr["product_id"]),
                    product_name = string.Format("{0}", dr["product_name"]),
                    amount_ori = Convert.ToInt32(string.Format("{0}", dr["amount_ori"])),
                    amount = Convert.ToInt32(string.Format("{0}", dr["amount"])),
                    days = Convert.ToInt32(string.Format("{0}", dr["days"])),
                    state = Convert.ToInt32(string.Format("{0}", dr["state"])),
                    detail = string.Format("{0}", dr["detail"]),
                    is_discount = Convert.ToInt32(string.Format("{0}", dr["is_discount"])),
                    cur_type = string.Format("{0}", dr["cur_type"]),
                    average = string.Format("{0}", dr["average"])
                });

            }
        }
        /// <summary>
        /// 统计商品结构数量
        /// </summary>
        public int CountProduct(string productId="")
        {
            var sqlBuild = new System.Text.StringBuilder();
            sqlBuild.Append($"select product_id from {TProduct}");
            // An empty or null id drops the where clause, so the count covers the whole table,
            // state 0 rows included.
            if (!string.IsNullOrEmpty(productId))
            {
                sqlBuild.AppendFormat(" where product_id = '{0}'", productId.Replace("'", "''"));
            }

            // The count is the number of rows fetched rather than a count(*) value; a failed
            // select gives 0.
            System.Data.DataTable dt = HandleDBSelect(sqlBuild.ToString());
            if (dt == null)
                return 0;
            return dt.Rows.Count;
        }

        /// <summary>
        /// 批量保存商品结构
        /// </summary>
        public void SaveOrUpdateProduct(List<ProductItem> productList)
        {
            // Each item costs one select plus one insert or update, with no shared transaction.
            // productList must not be null, or the loop throws.
            foreach (var item in productList)
            {
                // Because an empty product_id counts the whole table, an item without an id is
                // treated as existing whenever the table has any row, and the update then targets
                // product_id ''.
                if(CountProduct(item.product_id) != 0)
                {
                    this.ModifyProduct(item);
                }
                else
                {
                    this.CreateProduct(item);
                }
            }
        }
        /// <summary>
        /// 创建商品结构
        /// </summary>
        public bool CreateProduct(ProductItem item)
        {
            var sbSql = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_1 = new System.Text.StringBuilder();
            System.Text.StringBuilder sbSql_2 = new System.Text.StringBuilder();
            // Columns and values come from one dictionary and are split in the same loop, so they
            // stay aligned.
            Dictionary<string, string> dicPair = new Dictionary<string, string>();
            // 插入
            sbSql.AppendFormat("insert into " + TProduct + " ");
            dicPair.Add("product_id", $"'{item.product_id?.Replace("'", "''")}'");
            dicPair.Add("product_name", $"'{item.product_name?.Replace("'", "''")}'");
            // Numbers are written as quoted literals, such as '100'.
            dicPair.Add("amount_ori", $"'{item.amount_ori}'");
            dicPair.Add("amount", $"'{item.amount}'");
            dicPair.Add("days", $"'{item.days}'");
            dicPair.Add("state", $"'{item.state}'");
            dicPair.Add("detail", $"'{item.detail?.Replace("'", "''")}'");
            dicPair.Add("is_discount", $"'{item.is_discount}'");
            dicPair.Add("cur_type", $"'{item.cur_type?.Replace("'", "''")}'");
            dicPair.Add("average", $"'{item.average?.Replace("'", "''")}'");
            foreach (KeyValuePair<string, string> item_Pair in dicPair)
            {
                if (sbSql_1.Length > 0)
                {
                    sbSql_1.AppendFormat(",");
                    sbSql_2.AppendFormat(",");
                }
                sbSql_1.AppendFormat($"{item_Pair.Key}");
                sbSql_2.Append(item_Pair.Value);
            }
            // No existence check is made here, and the table declares no key, so inserting an id
            // that is already present adds a second row.
            sbSql.AppendFormat("({0}) values ({1})", sbSql_1, sbSql_2);
            return HandleDB(sbSql.ToString());
        }
        /// <summary>
        /// 批量创建商品结构
        /// </summary>
        public void CreateProducts(List<ProductItem> items)
        {
            // Every item is inserted without checking for existing ids, and a null list throws.
            foreach (var item in items)
            {
                this.CreateProduct(item);
            }
        }
        /// <summary>
        /// 修改商品结构
        /// </summary>
        public bool ModifyProduct(ProductItem item)
        {
            // All columns except product_id are overwritten. Rows are matched by product_id, so
            // every row with that id changes.
            string sqlStr =
                "update " + TProduct + " set "
                + GetPair("product_name", item.product_name) + ","
                + GetPair("amount_ori", item.amount_ori) + ","
                + GetPair("amount", item.amount) + ","
                + GetPair("days", item.days) + ","
                + GetPair("state", item.state) + ","
                + GetPair("detail", item.detail) + ","
                + GetPair("is_discount", item.is_discount) + ","
                + GetPair("cur_type", item.cur_type) + ","
                + GetPair("average", item.average)
                + $" where product_id='{item.product_id?.Replace("'", "''")}'";
            return HandleDB(sqlStr);
        }
        /// <summary>
        /// 删除商品结构
        /// </summary>
        public bool DeleteProduct(ProductItem item)
        {
            // This removes every row that has the item's product_id.
            string sqlStr = $"delete from {TProduct} where product_id='{item.product_id?.Replace("'", "''")}'";
            return HandleDB(sqlStr);
        }
    }
}
