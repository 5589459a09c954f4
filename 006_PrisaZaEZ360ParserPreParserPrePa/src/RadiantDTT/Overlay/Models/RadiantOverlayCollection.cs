/*
 * Gathers the overlays and running money totals for one transaction, plus a map from item number
 * to item name. Clear resets the totals, flags and products but keeps the overlay list and both
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Overlay.Models
{
    internal class RadiantOverlayCollection
    {
        #region Constructors

        public RadiantOverlayCollection()
        {
            _products = new Dictionary<int, string>();
            RadiantOverlays = new List<RadiantOverlay>();
        }

        #endregion

        #region Properties

        public IList<RadiantOverlay> RadiantOverlays { get; set; }

        public long TransactionId { get; set; }

        public int RegisterId { get; set; }

        public bool HasCashPayment { get; set; }

        public decimal TotalAmount { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal Change { get; set; }

        /// <summary>
        /// For example, a TotalPrice of 10.00 and a TotalAmount of 7.50 give 2.50.
        /// </summary>
        public decimal TotalDiff
        {
            get { return TotalPrice - TotalAmount; }
        }

        public bool IsSale { get; set; }

        public DateTime Date
        {
            // Time of the last overlay added, or DateTime.MinValue when there are none.
            get { return RadiantOverlays.LastOrDefault()?.LocalDateTime ?? default(DateTime); }
        }

        #endregion

        #region Product Members

        public void AddProduct(RadiantOverlayProduct product)
        {
            // Null products are ignored, and the first name stored for a number is kept.
            if ((product != null) && (!_products.ContainsKey(product.Number)))
            {
                _products.Add(product.Number, product.Name);
            }
        }

        public string GetProduct(int number)
        {
            // Returns null for an unknown number.
            _products.TryGetValue(number, out string name);
            return name;
        }

        #endregion

        #region Overlay Members

        public void Clear()
        {
            HasCashPayment = false;
            IsSale = false;
            TotalAmount = 0.0M;
            TotalPrice = 0.0M;
            Change = 0.0M;
            _products.Clear();
        }

        public void AddOverlay(RadiantOverlay radiantOverlay)
        {
            // An overlay whose LocalDateTime matches one already held is dropped.
            if (RadiantOverlays.All(x => x.LocalDateTime != radiantOverlay.LocalDateTime))
            {
                RadiantOverlays.Add(radiantOverlay);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Maps item number to name and is filled by AddProduct.
        /// </summary>
        private readonly IDictionary<int, string> _products;

        #endregion
    }
}
