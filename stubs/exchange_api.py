# Stand-in for the exchange's price API, serving the two calls that MultiTerminal makes on 127.0.0.1.
# Usage: python3 stubs/exchange_api.py PORT
import json
import random
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

# symbol: [price, tickSize, stepSize]
MARKET = {
    "BTCUSDT": [43000.0, 0.01, 0.00001],
    "ETHUSDT": [2300.0, 0.01, 0.0001],
    "BNBUSDT": [310.0, 0.1, 0.001],
    "XRPUSDT": [0.62, 0.0001, 0.1],
    "ADAUSDT": [0.58, 0.0001, 0.1],
    "SOLUSDT": [98.0, 0.01, 0.01],
    "DOGEUSDT": [0.085, 0.00001, 1.0],
    "LTCUSDT": [70.0, 0.01, 0.001],
    "DOTUSDT": [7.2, 0.001, 0.01],
    "TRXUSDT": [0.105, 0.00001, 0.1],
    "LINKUSDT": [14.5, 0.001, 0.01],
    "AVAXUSDT": [36.0, 0.01, 0.01],
    "ATOMUSDT": [9.8, 0.001, 0.01],
    "ETHBTC": [0.053, 0.00001, 0.0001],
}


def decimal(x):
    return "%.8f" % x


def exchange_info():
    return {"timezone": "UTC", "symbols": [
        {"symbol": symbol, "status": "TRADING", "filters": [
            {"filterType": "PRICE_FILTER", "minPrice": decimal(tick), "maxPrice": decimal(1000000), "tickSize": decimal(tick)},
            {"filterType": "LOT_SIZE", "minQty": decimal(step), "maxQty": decimal(9000000), "stepSize": decimal(step)},
        ]} for symbol, (price, tick, step) in MARKET.items()]}


def ticker_prices():
    # Every call moves each price by a random step of at most 1%.
    for row in MARKET.values():
        row[0] *= 1 + random.uniform(-0.01, 0.01)
    return [{"symbol": symbol, "price": decimal(row[0])} for symbol, row in MARKET.items()]


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        routes = {"/api/v1/exchangeInfo": exchange_info, "/api/v3/ticker/price": ticker_prices}
        if self.path not in routes:
            self.send_error(404)
            return
        body = json.dumps(routes[self.path](), separators=(",", ":")).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
