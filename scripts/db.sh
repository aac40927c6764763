#!/usr/bin/env bash
# The two MariaDB instances: the local database on 127.0.0.1:3306 and the print service's
# server database on 127.0.0.2:3306, both with database CalsaNex2015 and user shop/shop.
#   db.sh start   initialise (lower_case_table_names=1) and start both, load the schema once
#   db.sh load    drop CalsaNex2015 on both and load db/schema.sql afresh
#   db.sh stop    stop both
set -e
here=$(cd "$(dirname "$0")/.." && pwd)
run=${SHOP_RUN:-/var/tmp/shop-db}
user=$(id -un)
hosts="127.0.0.1 127.0.0.2"

sql() { mysql --protocol=TCP -h"$1" -P3306 -ushop -pshop "${@:2}"; }

start_one() {
  local host=$1 d=$run/$1
  mkdir -p "$d"
  if [ ! -d "$d/data/mysql" ]; then
    mariadb-install-db --no-defaults --user="$user" --datadir="$d/data" --lower-case-table-names=1 \
      --skip-test-db --auth-root-authentication-method=socket >"$d/install.log" 2>&1
  fi
  if ! mysqladmin --socket="$d/sock" -uroot ping >/dev/null 2>&1; then
    setsid mariadbd --no-defaults --user="$user" --datadir="$d/data" --bind-address="$host" --port=3306 \
      --socket="$d/sock" --pid-file="$d/pid" --lower-case-table-names=1 --skip-name-resolve \
      --character-set-server=utf8mb4 --log-error="$d/error.log" </dev/null >/dev/null 2>&1 &
    for i in $(seq 60); do mysqladmin --socket="$d/sock" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
  fi
  mysql --socket="$d/sock" -uroot -e "CREATE USER IF NOT EXISTS 'shop'@'%' IDENTIFIED BY 'shop'; GRANT ALL ON *.* TO 'shop'@'%'; FLUSH PRIVILEGES;"
}

load() {
  for h in $hosts; do
    sql "$h" -e "DROP DATABASE IF EXISTS CalsaNex2015; CREATE DATABASE CalsaNex2015 CHARACTER SET utf8mb4;"
    sql "$h" CalsaNex2015 < "$here/db/schema.sql"
  done
}

case "${1:-start}" in
  start)
    # a MariaDB that the package started as a system service would hold 127.0.0.1:3306
    (service mariadb stop || service mysql stop) >/dev/null 2>&1 || true
    for h in $hosts; do start_one "$h"; done
    sql 127.0.0.1 -e "USE CalsaNex2015" 2>/dev/null || load ;;
  load) load ;;
  stop) for h in $hosts; do mysqladmin --socket="$run/$h/sock" -uroot shutdown 2>/dev/null || true; done ;;
esac
